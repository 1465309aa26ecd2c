/*
 * Kinds of Bloco X file handled, numbered from zero.
 */
namespace Beltaro.BlocoX.Transmissao.PriviNia.Enums
{
    public enum TipoArquivoBlocoX
    {
        ReducaoZ = 0,
        EstoqueMensal = 1
    }
}
