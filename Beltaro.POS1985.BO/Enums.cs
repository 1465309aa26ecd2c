/*
 * Outcome codes for checking for and downloading an application update.
 */
namespace Beltaro.POS1985.BO
{
    public enum StatusAtualizacaoVersao
    {
        NaoExisteAtualizacao = 0,
        NaoPrecisaAtualizar = 1,
        AtualizacaoBaixada = 2,
        ProblemaProxy = 3,
        LinkExecutavelInvalido = 4,
        DownloadRealizado = 5,
        ProblemaAoRealizarDownload = 6
    }
}
