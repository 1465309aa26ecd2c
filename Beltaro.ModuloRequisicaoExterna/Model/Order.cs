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

        public Order(IDataReader dr)
        {
            this.Completar(dr);
        }

        public void Completar(IDataReader dr)
        {
            this.Pedido = dr.GetInt32(dr.GetOrdinal("PEDIDO"));
            this.CcfVenda = dr.GetInt32(dr.GetOrdinal("CCF_VENDA"));
            this.CodigoFilial = dr.GetString(dr.GetOrdinal("CODIGO_FILIAL_ORIGEM")).Trim();
            this.IdEquipamentoDav = dr.GetString(dr.GetOrdinal("ID_EQUIPAMENTO_DAV")).Trim();
            this.LxTipoPreVenda = dr.GetByte(dr.GetOrdinal("LX_TIPO_PRE_VENDA"));
            this.SequencialPreVenda = dr.GetString(dr.GetOrdinal("SEQUENCIAL_PRE_VENDA")).Trim();
            this.ValorTotal = dr.GetDecimal(dr.GetOrdinal("VALOR_TOTAL"));
            this.Desconto = dr.GetDecimal(dr.GetOrdinal("DESCONTO"));
            this.Frete = dr.GetDecimal(dr.GetOrdinal("FRETE"));
            this.OutrasDespesas = dr.GetDecimal(dr.GetOrdinal("OUTRAS_DESPESAS"));
            this.TipoPedido = dr.GetInt16(dr.GetOrdinal("TIPO_PEDIDO"));
            this.Cliente = dr.GetString(dr.GetOrdinal("CODIGO_CLIENTE")).Trim();
            this.CodigoClienteVarejo = dr.GetString(dr.GetOrdinal("CODIGO_CLIENTE_VAREJO")).Trim();
        }
    }
}
