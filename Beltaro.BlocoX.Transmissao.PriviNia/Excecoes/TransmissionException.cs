/*
 * Public wrapper over the protected BlocoXException constructors. The message-and-inner form keeps
 * the original exception available through InnerException.
 */
using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Utilizado para erros gerais de transmissão.
    /// </summary>
    public class TransmissionException : BlocoXException
    {
        public TransmissionException() : base() { }
        public TransmissionException(string message) : base(message) { }
        public TransmissionException(string message, Exception inner) : base(message, inner) { }
    }
}
