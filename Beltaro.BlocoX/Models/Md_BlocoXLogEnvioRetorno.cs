using System;

using Beltaro.BlocoX.Util;
namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// This is one log entry tied by ID_BLOCOX to a generated file, with its own ID_LOG_BLOCOX.
    /// Unset DATA_HORA and DATA_PARA_TRANSFERENCIA read DateTime.MinValue, and an unset
    /// COD_OCORRENCIA reads 0.
    /// </summary>
    internal class Md_BlocoXLogEnvioRetorno
    {
        /// <summary>
        /// Gets or sets the i d_ log_ BX.
        /// </summary>
        /// <value>The i d_ log_ BX.</value>
        public int ID_LOG_BLOCOX { get; set; }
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
        /// Gets or sets the cod_ ocorrencia.
        /// </summary>
        /// <value>The cod_ ocorrencia.</value>
        public int COD_OCORRENCIA { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ hora.
        /// </summary>
        /// <value>The dat a_ hora.</value>
        public DateTime DATA_HORA { get; set; }
        /// <summary>
        /// Gets or sets the descricao.
        /// </summary>
        /// <value>The descricao.</value>
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Gets or sets the dat a_ par a_ transferencia.
        /// </summary>
        /// <value>The dat a_ par a_ transferencia.</value>
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="Md_BlocoXLogEnvioRetorno"/>.
        /// </summary>
        /// <param name="dadosAcesso">The dados acesso.</param>
        public Md_BlocoXLogEnvioRetorno(DadosAcesso dadosAcesso)
        {
            // The access data stays private to this instance. A null argument is accepted and
            // stored as is.
            DadosAcesso = dadosAcesso;
        }
        /// <summary>
        /// Gets or sets the dados acesso.
        /// </summary>
        /// <value>The dados acesso.</value>
        private DadosAcesso DadosAcesso { get; set; }
        /// <summary>
        /// Dses the blo c o x log envio retorno.
        /// </summary>
        /// <param name="lista">The lista.</param>
        /// <returns>Md_BlocoXLogEnvioRetorno.</returns>
        public Md_BlocoXLogEnvioRetorno dsBlocoXLogEnvioRetorno(dynamic lista)
        {
            return null;
        }
    }
}
