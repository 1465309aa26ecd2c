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

        public ProductOrder(IDataReader dr)
        {
            this.Completar(dr);
        }

        public void Completar(IDataReader dr)
        {
            this.Qtde = dr.GetInt32(dr.GetOrdinal("QTDE"));
            this.PrecoLiquido = dr.GetDecimal(dr.GetOrdinal("PRECO_LIQUIDO"));
            this.OutrasDespesas = dr.GetDecimal(dr.GetOrdinal("OUTRAS_DESPESAS"));
            this.DescontoItem = dr.GetDecimal(dr.GetOrdinal("DESCONTO_ITEM"));
            this.CodBarra = dr.GetString(dr.GetOrdinal("CODIGO_BARRA")).Trim();
            this.DescricaoProduto = dr.GetString(dr.GetOrdinal("DESCR_PRODUTO")).Trim();
            this.Unidade = dr.GetString(dr.GetOrdinal("UNIDADE"));
            this.SituacaoTributaria = dr.GetString(dr.GetOrdinal("SITUACAO_TRIBUTARIA")).Trim();
        }
    }
}
