using System.Data;

namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class ProductOrder
    {
        public int Qtde { get; set; }
        public decimal PrecoLiquido { get; set; }
        public decimal OutrasDespesas { get; set; }
        public string CodBarra { get; set; }
        public string DescricaoProduto { get; set; }
        public string Unidade { get; set; }
        public string SituacaoTributaria { get; set; }
        public decimal DescontoItem { get; set; }

        public ProductOrder(IDataReader dr1)
        {
            this.Completar(dr1);
        }

        public void Completar(IDataReader dr1)
        {
            this.Qtde = dr1.GetInt32(dr1.GetOrdinal("QTDE"));
            this.PrecoLiquido = dr1.GetDecimal(dr1.GetOrdinal("PRECO_LIQUIDO"));
            this.OutrasDespesas = dr1.GetDecimal(dr1.GetOrdinal("OUTRAS_DESPESAS"));
            this.DescontoItem = dr1.GetDecimal(dr1.GetOrdinal("DESCONTO_ITEM"));
            this.CodBarra = dr1.GetString(dr1.GetOrdinal("CODIGO_BARRA")).Trim();
            this.DescricaoProduto = dr1.GetString(dr1.GetOrdinal("DESCR_PRODUTO")).Trim();
            this.Unidade = dr1.GetString(dr1.GetOrdinal("UNIDADE"));
            this.SituacaoTributaria = dr1.GetString(dr1.GetOrdinal("SITUACAO_TRIBUTARIA")).Trim();
        }
    }
}
