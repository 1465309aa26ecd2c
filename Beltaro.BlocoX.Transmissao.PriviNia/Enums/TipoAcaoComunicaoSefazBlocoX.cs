/*
 * Actions of a Bloco X service exchange: send, query or validate.
 */
namespace Beltaro.BlocoX.Transmissao.PriviNia.Enums
{
    public enum TipoAcaoComunicaoSefazBlocoX
    {
        Enviar = 0,
        Consultar = 1,
        Validar = 2
    }
}
