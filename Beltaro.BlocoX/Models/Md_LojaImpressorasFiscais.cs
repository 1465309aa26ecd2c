using System;
using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This holds one fiscal printer of a branch. ID_IMPRESSORA and ECF are short, limited to
    /// -32768 to 32767. LX_STATUS_IMPRESSORA and LX_HASH are byte arrays, so assigning one shares
    /// the array reference and later changes to it are seen through both. VENDA_BRUTA_ATUAL is a
    /// string, so arithmetic on it needs parsing first. DATA_PARA_TRANSFERENCIA and
    /// DATA_PARA_TRANSFERÊNCIA are two separate properties; setting one leaves the other at its own
    /// value, DateTime.MinValue if never assigned.
    /// </summary>
    internal class Md_LojaImpressorasFiscais
    {
        /// <summary>
        /// Gets or sets the codig o_ filial.
        /// </summary>
        /// <value>The codig o_ filial.</value>
        public string CODIGO_FILIAL { get; set; }

        /// <summary>
        /// Gets or sets the i d_ impressora.
        /// </summary>
        /// <value>The i d_ impressora.</value>
        public short ID_IMPRESSORA { get; set; }

        /// <summary>
        /// Gets or sets the numer o_ d e_ serie.
        /// </summary>
        /// <value>The numer o_ d e_ serie.</value>
        public string NUMERO_DE_SERIE { get; set; }

        /// <summary>
        /// Gets or sets the impressora.
        /// </summary>
        /// <value>The impressora.</value>
        public string IMPRESSORA { get; set; }

        /// <summary>
        /// Gets or sets the terminal.
        /// </summary>
        /// <value>The terminal.</value>
        public string TERMINAL { get; set; }
        /// <summary>
        /// Gets or sets the modelo.
        /// </summary>
        /// <value>The modelo.</value>
        public string MODELO { get; set; }
        /// <summary>
        /// Gets or sets the firmware.
        /// </summary>
        /// <value>The firmware.</value>
        public string FIRMWARE { get; set; }

        /// <summary>
        /// Gets or sets the dat a_ par a_ transferencia.
        /// </summary>
        /// <value>The dat a_ par a_ transferencia.</value>
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }

        /// <summary>
        /// Gets or sets the venda_ brut a_ atual.
        /// </summary>
        /// <value>The venda_ brut a_ atual.</value>
        public string VENDA_BRUTA_ATUAL { get; set; }
        /// <summary>
        /// Gets or sets the l x_ statu s_ impressora.
        /// </summary>
        /// <value>The l x_ statu s_ impressora.</value>
        public byte[] LX_STATUS_IMPRESSORA { get; set; }
        /// <summary>
        /// Gets or sets the i d_ equipamento.
        /// </summary>
        /// <value>The i d_ equipamento.</value>
        public string ID_EQUIPAMENTO { get; set; }
        /// <summary>
        /// Gets or sets the l x_ hash.
        /// </summary>
        /// <value>The l x_ hash.</value>
        public byte[] LX_HASH { get; set; }
        /// <summary>
        /// Gets or sets the m f_ adicional.
        /// </summary>
        /// <value>The m f_ adicional.</value>
        public string MF_ADICIONAL { get; set; }
        /// <summary>
        /// Gets or sets the tip o_ ecf.
        /// </summary>
        /// <value>The tip o_ ecf.</value>
        public string TIPO_ECF { get; set; }
        /// <summary>
        /// Gets or sets the marca.
        /// </summary>
        /// <value>The marca.</value>
        public string MARCA { get; set; }

        /// <summary>
        /// Gets or sets the dat a_ hor a_ sb.
        /// </summary>
        /// <value>The dat a_ hor a_ sb.</value>
        public DateTime DATA_HORA_SB { get; set; }
        /// <summary>
        /// Gets or sets the ecf.
        /// </summary>
        /// <value>The ecf.</value>
        public short ECF { get; set; }
        /// <summary>
        /// Gets or sets the cnp j_ estabelecimento.
        /// </summary>
        /// <value>The cnp j_ estabelecimento.</value>
        public string CNPJ_ESTABELECIMENTO { get; set; }
        /// <summary>
        /// Gets or sets the i e_ estabelecimento.
        /// </summary>
        /// <value>The i e_ estabelecimento.</value>
        public string IE_ESTABELECIMENTO { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ par a_ transferenci a.
        /// </summary>
        /// <value>The dat a_ par a_ transferenci a.</value>
        public DateTime DATA_PARA_TRANSFERÊNCIA { get; set; }
        /// <summary>
        /// Gets or sets the credenciament o_ uf.
        /// </summary>
        /// <value>The credenciament o_ uf.</value>
        public string CREDENCIAMENTO_UF { get; set; }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_LojaImpressorasFiscais"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_LojaImpressorasFiscais(DadosAcesso dadosAcesso)
        {
            // The access data stays private to this instance. A null argument is accepted and
            // stored without a check.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }

        /// <summary>
        /// Multiplicidade de lojaImpressorasFisca.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_LojaImpressorasFiscais.</returns>
        public Md_LojaImpressorasFiscais dsLojaImpressorasFiscais(dynamic lista)
        {
            return null;
        }
    }
}
