/*
 * Derives from BlocoXException and only forwards the three usual constructor forms to it; it adds
 * no members.
 */
using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    public class ConsultException : BlocoXException
    {
        public ConsultException() : base() { }
        public ConsultException(string message) : base(message) { }
        public ConsultException(string message, Exception inner) : base(message, inner) { }
    }
}
