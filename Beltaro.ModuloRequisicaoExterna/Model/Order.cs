using System.Data;

namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class Order
    {
        public int Pedido { get; set; }
        public string CodigoFilial { get; set; }
        public int LxTipoPreVenda { get; set; }
        public string SequencialPreVenda { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal Desconto { get; set; }
        public decimal Frete { get; set; }
        public decimal OutrasDespesas { get; set; }
        public int TipoPedido { get; set; }
        public int CcfVenda { get; set; }
        public string Cliente { get; set; }
        public string CodigoClienteVarejo { get; set; }
        public string IdEquipamentoDav { get; set; }
        public Order() { }

        public Order(IDataReader dr1)
        {
            this.Completar(dr1);
        }

        public void Completar(IDataReader dr1)
        {
            this.Pedido = dr1.GetInt32(dr1.GetOrdinal("PEDIDO"));
            this.CcfVenda = dr1.GetInt32(dr1.GetOrdinal("CCF_VENDA"));
            this.CodigoFilial = dr1.GetString(dr1.GetOrdinal("CODIGO_FILIAL_ORIGEM")).Trim();
            this.IdEquipamentoDav = dr1.GetString(dr1.GetOrdinal("ID_EQUIPAMENTO_DAV")).Trim();
            this.LxTipoPreVenda = dr1.GetByte(dr1.GetOrdinal("LX_TIPO_PRE_VENDA"));
            this.SequencialPreVenda = dr1.GetString(dr1.GetOrdinal("SEQUENCIAL_PRE_VENDA")).Trim();
            this.ValorTotal = dr1.GetDecimal(dr1.GetOrdinal("VALOR_TOTAL"));
            this.Desconto = dr1.GetDecimal(dr1.GetOrdinal("DESCONTO"));
            this.Frete = dr1.GetDecimal(dr1.GetOrdinal("FRETE"));
            this.OutrasDespesas = dr1.GetDecimal(dr1.GetOrdinal("OUTRAS_DESPESAS"));
            this.TipoPedido = dr1.GetInt16(dr1.GetOrdinal("TIPO_PEDIDO"));
            this.Cliente = dr1.GetString(dr1.GetOrdinal("CODIGO_CLIENTE")).Trim();
            this.CodigoClienteVarejo = dr1.GetString(dr1.GetOrdinal("CODIGO_CLIENTE_VAREJO")).Trim();
        }
    }
}
