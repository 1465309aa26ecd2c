/*
 * Derives from ArgumentNullException instead of BlocoXException, so catch blocks for
 * BlocoXException do not catch it. The one-argument constructor passes null as the parameter name
 * and uses its text as the message.
 */
using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// NullParameterBlocoXException is for parameter null errors.
    /// </summary>
    public class NullParameterBlocoXException : ArgumentNullException
    {
        public NullParameterBlocoXException() : base() { }
        public NullParameterBlocoXException(string message) : base(null, message) { }
        public NullParameterBlocoXException(string paramName, string message) : base(paramName, message) { }
        public NullParameterBlocoXException(string message, Exception inner) : base(message, inner) { }
    }
}
