using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Utilizado para validação de datas de agendamento de tarefas (jobs)
    /// </summary>
    public class InvalidDateException : BlocoXException
    {
        /// <summary>
        /// Derives only from BlocoXException, so catch that type or this one.
        /// </summary>
        public InvalidDateException() : base() { }
        public InvalidDateException(string message) : base(message) { }
        public InvalidDateException(string message, Exception inner) : base(message, inner) { }
    }
}
