using Beltaro.ModuloRequisicaoExterna.Controllers;
using Beltaro.ModuloRequisicaoExterna.Util;

namespace Beltaro.ModuloRequisicaoExterna.Model
{
    /// <summary>
    /// Contexto da requisição externa: conexão, parâmetros recebidos, registro da RE e dados do pedido.
    /// </summary>
    public class ContextoRequisicao
    {
        public Connection connection { get; set; }
        public Parameters parameters { get; set; }
        public LjRe ljRe { get; set; }
        public OrderDataRepository orderDataRepository { get; set; }
    }
}
