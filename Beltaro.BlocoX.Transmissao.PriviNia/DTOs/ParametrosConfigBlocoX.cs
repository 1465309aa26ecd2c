/*
 * Groups a Bloco X file handler with the branch code and certificate subject it uses.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;

namespace Beltaro.BlocoX.Transmissao.PriviNia.DTOs
{
    public class ParametrosConfigBlocoX
    {
        public IBlocoX BlocoX { get; set; }
        public string CodigoFilial { get; set; }
        public string CertSubject { get; set; }
    }
}
