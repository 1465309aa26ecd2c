/*
 * Derives from BlocoXException, whose constructors are protected, so this public subclass is what
 * callers can actually throw; it adds no members.
 */
using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Uma exceção de endereço não encontrado.
    /// </summary>
    public class NullAddressException : BlocoXException
    {
        public NullAddressException() : base() { }
        public NullAddressException(string message) : base(message) { }
        public NullAddressException(string message, Exception inner) : base(message, inner) { }
    }
}
