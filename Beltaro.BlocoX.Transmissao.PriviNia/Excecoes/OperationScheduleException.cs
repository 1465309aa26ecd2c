/*
 * Adds nothing to BlocoXException beyond public forwarding constructors, so code that catches
 * BlocoXException also receives this type.
 */
using System;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Excecoes
{
    public class OperationScheduleException : BlocoXException
    {
        public OperationScheduleException() : base() { }
        public OperationScheduleException(string message) : base(message) { }
        public OperationScheduleException(string message, Exception inner) : base(message, inner) { }
    }
}
