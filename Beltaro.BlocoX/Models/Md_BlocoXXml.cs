using System;
using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This holds the XML text of a file and of its receipt as plain strings, keyed alongside
    /// ID_BLOCOX and CODIGO_FILIAL. An unset XML_RECIBO reads null, not empty.
    /// </summary>
    internal class Md_BlocoXXml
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
        /// Gets or sets the xm l_ arquivo.
        /// </summary>
        /// <value>The xm l_ arquivo.</value>
        public string XML_ARQUIVO { get; set; }
        /// <summary>
        /// Gets or sets the xm l_ recibo.
        /// </summary>
        /// <value>The xm l_ recibo.</value>
        public string XML_RECIBO { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ par a_ transferencia.
        /// </summary>
        /// <value>The dat a_ par a_ transferencia.</value>
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_BlocoXXml"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_BlocoXXml(DadosAcesso dadosAcesso)
        {
            // The access data stays private. A null argument is stored without a check.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }
        /// <summary>
        /// Multiplicidade de blocoXXm l.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_BlocoXXml.</returns>
        public Md_BlocoXXml dsBlocoXXML(dynamic lista)
        {
            return null;
        }
    }

}
