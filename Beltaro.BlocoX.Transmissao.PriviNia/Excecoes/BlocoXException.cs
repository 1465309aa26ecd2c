using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Be careful, any children of Exception should extend from BlocoXException.
    /// As it is a base and general exception type, use only for internal implementations.
    /// </summary>
    public class BlocoXException : Exception
    {
        /// <summary>
        /// Constructors are protected, so this type cannot be thrown directly and a subclass must
        /// be used.
        /// </summary>
        protected BlocoXException() { }
        protected BlocoXException(string message) : base(message) { }
        protected BlocoXException(string message, Exception inner) : base(message, inner) { }
    }
}
