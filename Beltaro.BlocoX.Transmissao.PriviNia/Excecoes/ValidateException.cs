using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Essa exceção deve ser utilizada para todo arquivo que não segui o padrão definido no xsd.
    /// </summary>
    public class ValidateException : BlocoXException
    {
        /// <summary>
        /// Carries no validation details of its own, so put them in the message or inner exception.
        /// </summary>
        public ValidateException() : base() { }
        public ValidateException(string message) : base(message) { }
        public ValidateException(string message, Exception inner) : base(message, inner) { }
    }
}
