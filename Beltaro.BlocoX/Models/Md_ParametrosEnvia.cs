using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This holds the parameters of one send. dtDataInicio is a string, not a DateTime, so its
    /// format is whatever the caller puts in. The int fields idBlocoX and situacao start at 0, not
    /// -1 as in Md_BlocoXArquivo.
    /// </summary>
    internal class Md_ParametrosEnvia
    {
        /// <summary>
        /// Gets or sets the tip o_ arquivo.
        /// </summary>
        /// <value>The tip o_ arquivo.</value>
        public string tipoArquivo { get; set; }
        /// <summary>
        /// Gets or sets the XML.
        /// </summary>
        /// <value>The XML.</value>
        public string xml { get; set; }
        /// <summary>
        /// Gets or sets the i d_ blo c o x.
        /// </summary>
        /// <value>The i d_ blo c o x.</value>
        public int idBlocoX { get; set; }
        /// <summary>
        /// Gets or sets the situacao.
        /// </summary>
        /// <value>The situacao.</value>
        public int situacao { get; set; }
        /// <summary>
        /// Gets or sets the dt dat a_ inicio.
        /// </summary>
        /// <value>The dt dat a_ inicio.</value>
        public string dtDataInicio { get; set; }
        /// <summary>
        /// Gets or sets the codig o_ filial.
        /// </summary>
        /// <value>The codig o_ filial.</value>
        public string codigoFilial { get; set; }
        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string connectionString { get; set; }
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_ParametrosEnvia"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_ParametrosEnvia(DadosAcesso dadosAcesso)
        {
            // The access data stays private and sits beside the public connectionString. A null
            // argument is stored as is.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }
        /// <summary>
        /// Multiplicidade de parametrosEnvia.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_ParametrosEnvia.</returns>
        public Md_ParametrosEnvia dsMdParametrosEnvia(dynamic lista)
        {
            return null;
        }
    }
}
