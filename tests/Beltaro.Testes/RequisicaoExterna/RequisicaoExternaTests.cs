using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Beltaro.ModuloRequisicaoExterna.Controllers;
using Beltaro.ModuloRequisicaoExterna.Model;
using Beltaro.ModuloRequisicaoExterna.Util;
using Beltaro.Testes.Infra;
using Xunit;

namespace Beltaro.Testes.RequisicaoExterna
{
    public class RequisicaoExternaTests
    {
        [Theory]
        [InlineData("", 10, "100", "M", "O código da filial é inválido.")]
        [InlineData("0000001", 10, "100", "M", "O código da filial é inválido.")]
        [InlineData("000001", 0, "100", "M", "Número do pedido não informado.")]
        [InlineData("000001", 10, "0", "M", "Valor da RE não informado.")]
        [InlineData("000001", 10, "100", "X", "A origem da requisição é inválida.")]
        [InlineData("000001", 10, "100", "i", "")]
        public void ValidateConfereOsParametros(string filial, int pedido, string valor, string origem, string mensagem)
        {
            var resultado = new Parameters { CodigoFilial = filial, NumPedido = pedido, ValorRe = decimal.Parse(valor), OrigemRe = origem }.Validate();
            Assert.Equal(mensagem == "", resultado.Resultado);
            Assert.Equal(mensagem, resultado.Mensagem ?? "");
        }

        private static ProductOrder Item(int qtde, decimal preco, decimal desconto = 0, decimal outras = 0, string barra = "7890000000017")
        {
            var t = new DataTable();
            t.Columns.Add("QTDE", typeof(int));
            foreach (var c in new[] { "PRECO_LIQUIDO", "OUTRAS_DESPESAS", "DESCONTO_ITEM" }) t.Columns.Add(c, typeof(decimal));
            foreach (var c in new[] { "CODIGO_BARRA", "DESCR_PRODUTO", "UNIDADE", "SITUACAO_TRIBUTARIA" }) t.Columns.Add(c);
            t.Rows.Add(qtde, preco, outras, desconto, barra, "CAMISA", "UN", "T18");
            var dr = t.CreateDataReader();
            dr.Read();
            return new ProductOrder(dr);
        }

        private static BaseModel Pedido(Action<Order> ajuste = null, params ProductOrder[] itens)
        {
            var order = new Order { Pedido = 10, CodigoFilial = "000001", LxTipoPreVenda = 1, SequencialPreVenda = "", ValorTotal = 100, Cliente = "", CodigoClienteVarejo = "" };
            ajuste?.Invoke(order);
            return new BaseModel { order = order, productsOrder = itens.Length > 0 ? itens.ToList() : new List<ProductOrder> { Item(2, 50) }, sequences = new Sequences() };
        }

        public static IEnumerable<object[]> Pedidos()
        {
            yield return new object[] { Pedido(), 100m, "" };
            yield return new object[] { Pedido(o => o.Pedido = 0), 100m, "Pedido informado não encontrado." };
            yield return new object[] { Pedido(o => o.LxTipoPreVenda = 0), 100m, "O pedido informado não corresponde á uma Pré-venda ou DAV." };
            yield return new object[] { Pedido(o => o.SequencialPreVenda = "0000000001"), 100m, "O pedido informado já é uma Pré-venda ou DAV." };
            yield return new object[] { Pedido(o => { o.Frete = 10; o.Desconto = 5; }), 100m, "O valor da RE informado é diferente do valor total líquido do pedido." };
            yield return new object[] { Pedido(o => { o.Frete = 10; o.Desconto = 5; }), 105m, "" };
            yield return new object[] { Pedido(o => o.LxTipoPreVenda = 2), 100m, "O cliente do DAV não foi informado." };
            yield return new object[] { Pedido(o => { o.LxTipoPreVenda = 2; o.Cliente = "C1"; }), 100m, "O cliente informado no DAV não existe." };
            yield return new object[] { Pedido(null, Item(2, 40)), 100m, "O valor do pedido não condiz com o valor dos itens." };
            yield return new object[] { Pedido(o => { o.ValorTotal = 110; o.OutrasDespesas = 0; }, Item(2, 50, 0, 5)), 110m, "O valor das outras despesas dos itens não corresponde ao seu total no pedido." };
            yield return new object[] { Pedido(null, Item(2, 50, barra: "")), 100m, "Existe item sem código de barras." };
            yield return new object[] { Pedido(o => o.ValorTotal = 0, Item(0, 50)), 0m, "Existe item sem quantidade." };
            yield return new object[] { Pedido(o => o.ValorTotal = 0, Item(2, 0)), 0m, "Existe item sem preço." };
        }

        [Theory]
        [MemberData(nameof(Pedidos))]
        public void IsValidConfereOPedidoContraARe(BaseModel pedido, decimal valorRe, string mensagem)
        {
            var resultado = pedido.IsValid(new Parameters { CodigoFilial = "000001", NumPedido = 10, ValorRe = valorRe, OrigemRe = "M" });
            Assert.Equal(mensagem, resultado.Mensagem);
            Assert.Equal(mensagem == "", resultado.Resultado);
        }

        [Fact]
        public void ForceDeniedNegaUmPedidoValido()
        {
            Assert.False(Pedido().IsValid(new Parameters { ValorRe = 100, force_denied = true }).Resultado);
        }

        private static string Banco()
        {
            var cs = Servicos.CriarBanco("RE_TESTE");
            Servicos.Executar(cs,
                "INSERT INTO LOJAS_VAREJO (CODIGO_FILIAL, FILIAL, SEQUENCIA_RE, SEQUENCIA_PRE_VENDA, SEQUENCIA_DAV) VALUES ('000001', 'LOJA CENTRO', 41, '0000000007', '0000000020') " +
                "INSERT INTO CLIENTES_VAREJO (CODIGO_CLIENTE, CLIENTE_VAREJO) VALUES ('C1', 'MARIA') " +
                "INSERT INTO LOJA_PEDIDO (CODIGO_FILIAL_ORIGEM, PEDIDO, LX_TIPO_PRE_VENDA, VALOR_TOTAL, DESCONTO, FRETE, OUTRAS_DESPESAS, TIPO_PEDIDO, CODIGO_CLIENTE, CANCELADO) VALUES ('000001', 10, 2, 100, 5, 10, 0, 1, 'C1', 0) " +
                "INSERT INTO LOJA_PEDIDO (CODIGO_FILIAL_ORIGEM, PEDIDO, LX_TIPO_PRE_VENDA, VALOR_TOTAL, DESCONTO, FRETE, OUTRAS_DESPESAS, TIPO_PEDIDO, CODIGO_CLIENTE, CANCELADO) VALUES ('000001', 11, 2, 70, 0, 0, 0, 1, 'XX', 0) " +
                "INSERT INTO LOJA_PEDIDO_PRODUTO (CODIGO_FILIAL_ORIGEM, PEDIDO, ITEM, CODIGO_BARRA, DESCR_PRODUTO, QTDE, UNIDADE, PRECO_LIQUIDO, DESCONTO_ITEM, OUTRAS_DESPESAS, SITUACAO_TRIBUTARIA) VALUES ('000001', 10, 1, '7890000000017', 'CAMISA', 2, 'UN', 30, 0, 0, 'T18') " +
                "INSERT INTO LOJA_PEDIDO_PRODUTO (CODIGO_FILIAL_ORIGEM, PEDIDO, ITEM, CODIGO_BARRA, DESCR_PRODUTO, QTDE, UNIDADE, PRECO_LIQUIDO, DESCONTO_ITEM, OUTRAS_DESPESAS, SITUACAO_TRIBUTARIA) VALUES ('000001', 10, 2, '7890000000024', 'CALCA', 1, 'UN', 40, 0, 0, 'T18')");
            return cs;
        }

        private static ContextoRequisicao Contexto(string cs, int pedido, decimal valor)
        {
            var parametros = new Parameters { CodigoFilial = "000001", NumPedido = pedido, ValorRe = valor, OrigemRe = "M" };
            var contexto = new ContextoRequisicao { connection = new Connection(cs), parameters = parametros };
            contexto.orderDataRepository = new OrderDataRepository(contexto.connection, parametros);
            contexto.ljRe = new LjRe
            {
                CODIGO_FILIAL = "000001", DATA_HORA_RE = new DateTime(2024, 5, 6, 10, 30, 15), CRE = contexto.orderDataRepository.BaseModel.sequences.NumCre,
                ORIGEM = "M", ValorRE = valor, SITUACAO = "P", PEDIDO = pedido
            };
            return contexto;
        }

        [Fact]
        public void RegistraEConfirmaARequisicaoDeUmDavValido()
        {
            var cs = Banco();
            var contexto = Contexto(cs, 10, 105);
            var pedido = contexto.orderDataRepository.BaseModel;
            Assert.Equal(2, pedido.productsOrder.Count);
            Assert.Equal("0000000021", pedido.sequences.NumPreSaleDav);
            Assert.Equal(42, pedido.sequences.NumCre);
            Assert.True(pedido.IsValid(contexto.parameters).Resultado);

            var repositorio = new LjReRepository(contexto);
            Assert.True(repositorio.InsertDataLjRe().Resultado);
            repositorio.LjReConfirm();

            Assert.Equal("A|42|2|0000000021|105.00", Servicos.Valor(cs,
                "SELECT SITUACAO + '|' + CONVERT(VARCHAR, CRE) + '|' + CONVERT(VARCHAR, LX_TIPO_PRE_VENDA) + '|' + SEQUENCIAL_PRE_VENDA + '|' + CONVERT(VARCHAR, VALOR_RE) FROM LJ_RE WHERE PEDIDO = 10"));
        }

        [Fact]
        public void DenegaODavDeClienteNaoCadastrado()
        {
            var contexto = Contexto(Banco(), 11, 70);
            Assert.Equal("O cliente informado no DAV não existe.", contexto.orderDataRepository.BaseModel.IsValid(contexto.parameters).Mensagem);
        }

        [Fact]
        public void DenegaARequisicaoComOMotivoENaoGravaDuasVezes()
        {
            var cs = Banco();
            var contexto = Contexto(cs, 99, 50);
            var resultado = contexto.orderDataRepository.BaseModel.IsValid(contexto.parameters);
            Assert.Equal("Pedido informado não encontrado.", resultado.Mensagem);

            var repositorio = new LjReRepository(contexto);
            Assert.True(repositorio.InsertDataLjRe().Resultado);
            repositorio.LjReDenied(resultado.Mensagem);
            Assert.Equal("D|Pedido informado não encontrado.", Servicos.Valor(cs, "SELECT SITUACAO + '|' + MOTIVO_DENEGADA FROM LJ_RE WHERE PEDIDO = 99"));

            var repetida = new LjReRepository(contexto).InsertDataLjRe();
            Assert.False(repetida.Resultado);
            Assert.Equal("Erro ao inserir o registro de requisição externa na tabela LJ_RE.", repetida.Mensagem);
        }
    }
}
