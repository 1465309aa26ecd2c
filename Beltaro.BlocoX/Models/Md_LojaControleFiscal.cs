using System;
using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This holds one fiscal control row per branch, terminal and fiscal date. Money totals are
    /// decimal, so cent values stay exact without float rounding. ORIGEM_MOVIMENTO, LX_HASH,
    /// LX_STATUS_CFISCAL and NUMERO_USUARIO are single bytes, so any value mapped into them must
    /// fit 0 to 255, and assigning from an int needs an explicit cast. In a checked context that
    /// cast throws OverflowException above 255; unchecked, it keeps only the low 8 bits, so 256
    /// becomes 0. SERIE_NF, MODELO, MF_ADICIONAL and RATEIA_DESCONTO_ISSQN are strings and read
    /// null until set. DATA_FISCAL, DATA_SISTEMA, DATA_HORA_REDUCAO_Z and DATA_PARA_TRANSFERENCIA
    /// read DateTime.MinValue when never assigned. Counters such as CF_INICIAL, CF_FINAL,
    /// QTDE_REDUCOES_Z and CONTADOR_REINICIO_OPERACAO are int and start at 0.
    /// </summary>
    internal class Md_LojaControleFiscal
    {
        /// <summary>
        /// Gets or sets the codig o_ filial.
        /// </summary>
        /// <value>The codig o_ filial.</value>
        public string CODIGO_FILIAL { get; set; }
        /// <summary>
        /// Gets or sets the terminal.
        /// </summary>
        /// <value>The terminal.</value>
        public string TERMINAL { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ fiscal.
        /// </summary>
        /// <value>The dat a_ fiscal.</value>
        public DateTime DATA_FISCAL { get; set; }
        /// <summary>
        /// Gets or sets the filial.
        /// </summary>
        /// <value>The filial.</value>
        public string FILIAL { get; set; }
        /// <summary>
        /// Gets or sets the i d_ equipamento.
        /// </summary>
        /// <value>The i d_ equipamento.</value>
        public string ID_EQUIPAMENTO { get; set; }
        /// <summary>
        /// Gets or sets the ecf.
        /// </summary>
        /// <value>The ecf.</value>
        public int ECF { get; set; }
        /// <summary>
        /// Gets or sets the g t_ inicial.
        /// </summary>
        /// <value>The g t_ inicial.</value>
        public decimal GT_INICIAL { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ sistema.
        /// </summary>
        /// <value>The dat a_ sistema.</value>
        public DateTime DATA_SISTEMA { get; set; }
        /// <summary>
        /// Gets or sets the g t_ final.
        /// </summary>
        /// <value>The g t_ final.</value>
        public decimal GT_FINAL { get; set; }
        /// <summary>
        /// Gets or sets the c f_ inicial.
        /// </summary>
        /// <value>The c f_ inicial.</value>
        public int CF_INICIAL { get; set; }
        /// <summary>
        /// Gets or sets the c f_ final.
        /// </summary>
        /// <value>The c f_ final.</value>
        public int CF_FINAL { get; set; }
        /// <summary>
        /// Gets or sets the qtde_ reducoes_ z.
        /// </summary>
        /// <value>The qtde_ reducoes_ z.</value>
        public int QTDE_REDUCOES_Z { get; set; }
        /// <summary>
        /// Gets or sets the total_ bruto.
        /// </summary>
        /// <value>The total_ bruto.</value>
        public decimal TOTAL_BRUTO { get; set; }
        /// <summary>
        /// Gets or sets the total_ cancelado.
        /// </summary>
        /// <value>The total_ cancelado.</value>
        public decimal TOTAL_CANCELADO { get; set; }
        /// <summary>
        /// Gets or sets the total_ desconto.
        /// </summary>
        /// <value>The total_ desconto.</value>
        public decimal TOTAL_DESCONTO { get; set; }
        /// <summary>
        /// Gets or sets the total_ isento.
        /// </summary>
        /// <value>The total_ isento.</value>
        public decimal TOTAL_ISENTO { get; set; }
        /// <summary>
        /// Gets or sets the total_ nã o_ tributavel.
        /// </summary>
        /// <value>The total_ nã o_ tributavel.</value>
        public decimal TOTAL_NAO_TRIBUTAVEL { get; set; }
        /// <summary>
        /// Gets or sets the total_ substituicao.
        /// </summary>
        /// <value>The total_ substituicao.</value>
        public decimal TOTAL_SUBSTITUICAO { get; set; }
        /// <summary>
        /// Gets or sets the total_ acrescimo.
        /// </summary>
        /// <value>The total_ acrescimo.</value>
        public decimal TOTAL_ACRESCIMO { get; set; }
        /// <summary>
        /// Gets or sets the origem_ movimento.
        /// </summary>
        /// <value>The origem_ movimento.</value>
        public byte ORIGEM_MOVIMENTO { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ par a_ transferencia.
        /// </summary>
        /// <value>The dat a_ par a_ transferencia.</value>
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }
        /// <summary>
        /// Gets or sets the contado r_ reinicio_ operacao.
        /// </summary>
        /// <value>The contado r_ reinicio_ operacao.</value>
        public int CONTADOR_REINICIO_OPERACAO { get; set; }
        /// <summary>
        /// Gets or sets the serie_ nf.
        /// </summary>
        /// <value>The serie_ nf.</value>
        public string SERIE_NF { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ hor a_ reducao_ z.
        /// </summary>
        /// <value>The dat a_ hor a_ reducao_ z.</value>
        public DateTime DATA_HORA_REDUCAO_Z { get; set; }
        /// <summary>
        /// Gets or sets the total_ o pn f.
        /// </summary>
        /// <value>The total_ o pn f.</value>
        public decimal TOTAL_OPNF { get; set; }
        /// <summary>
        /// Gets or sets the l x_ hash.
        /// </summary>
        /// <value>The l x_ hash.</value>
        public byte LX_HASH { get; set; }
        /// <summary>
        /// Gets or sets the l x_ statu s_ cfiscal.
        /// </summary>
        /// <value>The l x_ statu s_ cfiscal.</value>
        public byte LX_STATUS_CFISCAL { get; set; }
        /// <summary>
        /// Gets or sets the modelo.
        /// </summary>
        /// <value>The modelo.</value>
        public string MODELO { get; set; }
        /// <summary>
        /// Gets or sets the total_ cancelado_ issqn.
        /// </summary>
        /// <value>The total_ cancelado_ issqn.</value>
        public decimal TOTAL_CANCELADO_ISSQN { get; set; }
        /// <summary>
        /// Gets or sets the total_ desconto_ issqn.
        /// </summary>
        /// <value>The total_ desconto_ issqn.</value>
        public decimal TOTAL_DESCONTO_ISSQN { get; set; }
        /// <summary>
        /// Gets or sets the total_ acrescimo_ issqn.
        /// </summary>
        /// <value>The total_ acrescimo_ issqn.</value>
        public decimal TOTAL_ACRESCIMO_ISSQN { get; set; }
        /// <summary>
        /// Gets or sets the m f_ adicional.
        /// </summary>
        /// <value>The m f_ adicional.</value>
        public string MF_ADICIONAL { get; set; }
        /// <summary>
        /// Gets or sets the numer o_ usuario.
        /// </summary>
        /// <value>The numer o_ usuario.</value>
        public byte NUMERO_USUARIO { get; set; }
        /// <summary>
        /// Gets or sets the rateia_ desconto_ issqn.
        /// </summary>
        /// <value>The rateia_ desconto_ issqn.</value>
        public string RATEIA_DESCONTO_ISSQN { get; set; }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_LojaControleFiscal"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_LojaControleFiscal(DadosAcesso dadosAcesso)
        {
            // The access data is kept in a private property and never exposed to callers. A null
            // argument is stored as is, with no check at construction.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }
        /// <summary>
        /// Dses the loja controle fiscal.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_LojaControleFiscal.</returns>
        public Md_LojaControleFiscal dsLojaControleFiscal(dynamic lista)
        {
            return null;
        }
    }
}
