using System;
using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This carries the control fields of Md_BlocoXArquivo plus CODIGO_FILIAL and
    /// DATA_PARA_TRANSFERENCIA, but as plain auto-properties. No file name is derived and nothing
    /// starts at -1. Unset ints read 0, unset dates read DateTime.MinValue and unset strings read
    /// null, so a 0 SITUACAO or COD_RET_SEFAZ here cannot be told apart from one never assigned.
    /// </summary>
    internal class Md_BlocoXControleGeraXML
    {
        /// <summary>
        /// Gets or sets the i d_ blo c o x.
        /// </summary>
        /// <value>The i d_ blo c o x.</value>
        public int ID_BLOCOX { get; set; }
        /// <summary>
        /// Gets or sets the codig o_ filial.
        /// </summary>
        /// <value>The codig o_ filial.</value>
        public string CODIGO_FILIAL { get; set; }
        /// <summary>
        /// Gets or sets the tipo arquivo.
        /// </summary>
        /// <value>The tipo arquivo.</value>
        public string TIPO_ARQUIVO { get; set; }
        /// <summary>
        /// Gets or sets the id equipamento.
        /// </summary>
        /// <value>The id equipamento.</value>
        public string ID_EQUIPAMENTO { get; set; }
        /// <summary>
        /// Gets or sets the cr o.
        /// </summary>
        /// <value>The cr o.</value>
        public int CRO { get; set; }
        /// <summary>
        /// Gets or sets the cr z.
        /// </summary>
        /// <value>The cr z.</value>
        public int CRZ { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ mes.
        /// </summary>
        /// <value>The dat a_ mes.</value>
        public DateTime DATA_MES { get; set; }
        /// <summary>
        /// Gets or sets the situacao.
        /// </summary>
        /// <value>The situacao.</value>
        public int SITUACAO { get; set; }
        /// <summary>
        /// Gets or sets the cod r e t_ sefaz.
        /// </summary>
        /// <value>The cod r e t_ sefaz.</value>
        public int COD_RET_SEFAZ { get; set; }
        /// <summary>
        /// Gets or sets the ms g r e t_ sefaz.
        /// </summary>
        /// <value>The ms g r e t_ sefaz.</value>
        public string MSG_RET_SEFAZ { get; set; }
        /// <summary>
        /// Gets or sets the recibo.
        /// </summary>
        /// <value>The recibo.</value>
        public string RECIBO { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ par a_ transferencia.
        /// </summary>
        /// <value>The dat a_ par a_ transferencia.</value>
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_BlocoXControleGeraXML"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_BlocoXControleGeraXML(DadosAcesso dadosAcesso)
        {
            // The access data is kept in a private property and never exposed. A null argument is
            // stored without any check.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }
        /// <summary>
        /// Dses the blo c o x controle gera XML.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_BlocoXControleGeraXML.</returns>
        public Md_BlocoXControleGeraXML dsBlocoXControleGeraXML(dynamic lista)
        {
            return null;
        }
    }
}
