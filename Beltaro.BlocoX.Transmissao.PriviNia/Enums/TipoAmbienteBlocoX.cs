/*
 * Target environment for Bloco X transmission: homologation or production.
 */
namespace Beltaro.BlocoX.Transmissao.PriviNia.Enums
{
    public enum TipoAmbienteBlocoX
    {
        Homologacao = 0,
        Producao = 1
    }
}
