using System.Collections.Generic;
using System.Linq;

namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class BaseModel
    {
        public Order order { get; set; }
        public List<ProductOrder> productsOrder { get; set; }
        public Sequences sequences { get; set; }


        public Result IsValid(Parameters param, bool update = false)
        {
            var result = new Result();
            result.Resultado = true;
            result.Mensagem = "";

            if (param.force_denied)
            {
                param.ValorRe = param.ValorRe - 1;
            }

            if (order.Pedido == 0)
            {
                result.Resultado = false;
                result.Mensagem = "Pedido informado não encontrado.";
                return result;
            }

            List<int> tiposPreVenda = new List<int>() { 1, 2 };
            if (!tiposPreVenda.Any(x => x == order.LxTipoPreVenda))
            {
                result.Resultado = false;
                result.Mensagem = "O pedido informado não corresponde á uma Pré-venda ou DAV.";
                return result;
            }

            if (!update)
            {
                if (!string.IsNullOrEmpty(order.SequencialPreVenda))
                {
                    result.Resultado = false;
                    result.Mensagem = "O pedido informado já é uma Pré-venda ou DAV.";
                    return result;
                }
            }

            if (param.ValorRe != order.ValorTotal + order.Frete + order.OutrasDespesas - order.Desconto)
            {
                result.Resultado = false;
                result.Mensagem = "O valor da RE informado é diferente do valor total líquido do pedido.";
                return result;
            }

            if (order.LxTipoPreVenda == 2 && string.IsNullOrEmpty(order.Cliente))
            {
                result.Resultado = false;
                result.Mensagem = "O cliente do DAV não foi informado.";
                return result;
            }

            if (order.LxTipoPreVenda == 2 && string.IsNullOrEmpty(order.CodigoClienteVarejo))
            {
                result.Resultado = false;
                result.Mensagem = "O cliente informado no DAV não existe.";
                return result;
            }
            var totalValorItens = productsOrder.Sum(x => x.Qtde * (x.PrecoLiquido - x.DescontoItem) + x.Qtde * x.OutrasDespesas);
            var pedidoValorTotal = order.ValorTotal;
            if (pedidoValorTotal != totalValorItens)
            {
                result.Resultado = false;
                result.Mensagem = "O valor do pedido não condiz com o valor dos itens.";
                return result;
            }

            var totalOutrasDespesasItens = productsOrder.Sum(x => x.Qtde * x.OutrasDespesas);
            var pedidoOutrasDespesas = order.OutrasDespesas;
            if (pedidoOutrasDespesas != totalOutrasDespesasItens)
            {
                result.Resultado = false;
                result.Mensagem = "O valor das outras despesas dos itens não corresponde ao seu total no pedido.";
                return result;
            }

            if (productsOrder.Where(x => string.IsNullOrEmpty(x.CodBarra)).Count() > 0)
            {
                result.Resultado = false;
                result.Mensagem = "Existe item sem código de barras.";
                return result;
            }

            if (productsOrder.Where(x => x.Qtde == 0).Count() > 0)
            {
                result.Resultado = false;
                result.Mensagem = "Existe item sem quantidade.";
                return result;
            }

            if (productsOrder.Where(x => x.PrecoLiquido == 0).Count() > 0)
            {
                result.Resultado = false;
                result.Mensagem = "Existe item sem preço.";
                return result;
            }


            return result;
        }
    }
}
