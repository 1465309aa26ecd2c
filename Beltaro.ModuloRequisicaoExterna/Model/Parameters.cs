using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


namespace Beltaro.ModuloRequisicaoExterna.Model
{
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class Parameters
    {
        public string CodigoFilial { get; set; }
        public int NumPedido { get; set; }
        public decimal ValorRe { get; set; }
        public string OrigemRe { get; set; }
        public bool force_denied { get; set; }
        
        
        public Result Validate(bool update = false)
        {
            Result result = new Result { Resultado = true, Mensagem = "" };

            result = ValidaCodigoFilial();

            if (!result.Resultado)
            {
                return result;
            }

            result = ValidarNumPedido();

            if (!result.Resultado)
            {
                return result;
            }

            result = ValidarValorPedido();

            if (!result.Resultado)
            {
                return result;
            }
            
            if(!update)
            {

                result = ValidarTipoOrigem();
                
                if(result.Resultado == false)
                {
                    return result;

                }
            }

            return result;
        }

        #region "VALIDATES"

        public Result ValidaCodigoFilial()
        {
            var result = new Result();
            result.Resultado = true;
            if (string.IsNullOrEmpty(CodigoFilial))
            {
                result.Resultado = false;
                result.Mensagem = "O código da filial é inválido.";
            }
            if (result.Resultado)
            {
                if (CodigoFilial.Length > 6)
                {
                    result.Resultado = false;
                    result.Mensagem = "O código da filial é inválido.";
                }

            }
            return result;
        }

        public Result ValidarNumPedido()
        {
            var result = new Result();
            result.Resultado = true;
            if(this.NumPedido <= 0)
            {
                result.Resultado = false;
                result.Mensagem = "Número do pedido não informado.";
            }
            return result;
        }

        public Result ValidarValorPedido()
        {
            var result = new Result();
            result.Resultado = true;
            if (this.ValorRe <= 0.0M)
            {
                result.Resultado = false;
                result.Mensagem = "Valor da RE não informado.";
            }
            return result;
        }

        public Result ValidarTipoOrigem()
        {
            var result = new Result();
            result.Resultado = true;
            List<string> origensValidas = new List<string>() { "M", "I", "O" };
            if (!origensValidas.Any(x => x == this.OrigemRe.ToUpper()))
            {
                result.Resultado = false;
                result.Mensagem = "A origem da requisição é inválida.";
            }
            return result;
        }
        #endregion
    }
}
