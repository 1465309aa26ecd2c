using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    /// <summary>
    /// Utilizado para erros em processos de save de arquivo.
    /// </summary>
    public class SaveException : BlocoXException
    {
        /// <summary>
        /// Use the inner overload to keep the underlying error as InnerException.
        /// </summary>
        public SaveException() : base() { }
        public SaveException(string message) : base(message) { }
        public SaveException(string message, Exception inner) : base(message, inner) { }
    }
}
