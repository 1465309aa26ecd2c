// Exemplo: a parte do programa chamador do módulo de requisição externa (Beltaro.ModuloRequisicaoExterna).
// Uso: mono RequisicaoExterna.exe "<string de conexão>" <código da filial> <pedido> <valor da RE> <origem M|I|O>
using System;
using System.Globalization;
using Beltaro.ModuloRequisicaoExterna.Controllers;
using Beltaro.ModuloRequisicaoExterna.Model;
using Beltaro.ModuloRequisicaoExterna.Util;

class Program
{
    static int Main(string[] args)
    {
        var parametros = new Parameters
        {
            CodigoFilial = args[1],
            NumPedido = int.Parse(args[2]),
            ValorRe = decimal.Parse(args[3], CultureInfo.InvariantCulture),
            OrigemRe = args[4]
        };
        var resultado = parametros.Validate();
        if (!resultado.Resultado)
        {
            Console.WriteLine("Parâmetros inválidos: " + resultado.Mensagem);
            return 1;
        }

        var contexto = new ContextoRequisicao { connection = new Connection(args[0]), parameters = parametros };
        contexto.orderDataRepository = new OrderDataRepository(contexto.connection, parametros);
        var pedido = contexto.orderDataRepository.BaseModel;
        resultado = pedido.IsValid(parametros);

        contexto.ljRe = new LjRe
        {
            CODIGO_FILIAL = parametros.CodigoFilial,
            DATA_HORA_RE = DateTime.Now,
            CRE = pedido.sequences.NumCre,
            ORIGEM = parametros.OrigemRe.ToUpper(),
            ValorRE = parametros.ValorRe,
            SITUACAO = "P",
            PEDIDO = parametros.NumPedido
        };
        var repositorio = new LjReRepository(contexto);
        var gravacao = repositorio.InsertDataLjRe();
        if (!gravacao.Resultado)
        {
            Console.WriteLine(gravacao.Mensagem);
            return 1;
        }

        if (resultado.Resultado)
        {
            repositorio.LjReConfirm();
            Console.WriteLine("RE confirmada: CRE " + pedido.sequences.NumCre + ", " +
                (pedido.order.LxTipoPreVenda == 2 ? "DAV " : "pré-venda ") + pedido.sequences.NumPreSaleDav + ".");
        }
        else
        {
            repositorio.LjReDenied(resultado.Mensagem);
            Console.WriteLine("RE denegada: " + resultado.Mensagem);
        }
        return 0;
    }
}
