using System;

namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class LjRe
    {
        public string CODIGO_FILIAL { get; set; }
        public DateTime DATA_HORA_RE { get; set; }
        public int CRE { get; set; }
        public string ORIGEM { get; set; }
        public decimal ValorRE { get; set; }
        public string SITUACAO { get; set; }
        public int PEDIDO { get; set; }
        public int? LX_TIPO_PRE_VENDA { get; set; }
        public string SEQUENCIAL_PRE_VENDA { get; set; }
        public int NUMERO_CCF { get; set; }
        public string ID_EQUIPAMENTO { get; set; }
        public string MotivoDenegada { get; set; }
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }
    }
}
