using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Utilizado para erros em processos de montar dinâmico de arquivos.
    /// </summary>
    public class FileMountException : BlocoXException
    {
        /// <summary>
        /// The base constructors are protected, so all three are re-exposed here as public.
        /// </summary>
        public FileMountException() : base() { }
        public FileMountException(string message) : base(message) { }
        public FileMountException(string message, Exception inner) : base(message, inner) { }
    }
}
