/*
 * Plain data holders for an update package and for the address and credentials used to reach
 * updates. PacoteAtualizacao is exposed to COM with a dual interface, so COM clients can read and
 * set its properties.
 */
using System.Net;
using System.Runtime.InteropServices;

namespace Beltaro.POS1985.BO
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PacoteAtualizacao
    {
        private string version_name;
        private string url_documentacao;
        private string release_notes;
        private bool pacoteAtivo;
        private int idPosControleVersao;
        private string nomeArquivo;
        private StatusAtualizacaoVersao statusAtualizacaoPacote;
        /// <summary>
        /// Each property only forwards to its backing field, with no validation.
        /// </summary>
        public string Version_name { get => version_name; 
            set => version_name = value; }
        public string Url_documentacao { get => url_documentacao; set => url_documentacao = value; }
        public string Release_notes { get => release_notes; set => release_notes = value; }
        public bool PacoteAtivo { get => pacoteAtivo; set => pacoteAtivo = value; }
        public int IdPosControleVersao { get => idPosControleVersao; set => idPosControleVersao = value; }
        public string NomeArquivo { get => nomeArquivo; set => nomeArquivo = value; }
        public StatusAtualizacaoVersao StatusAtualizacaoPacote { get => statusAtualizacaoPacote; set => statusAtualizacaoPacote = value; }
    }

    /// <summary>
    /// Carries no logic; both properties stay null until a caller sets them.
    /// </summary>
    public class ParametrosAtualizacao
    {
        public NetworkCredential Credencial { get; set; }
        public string EnderecoAtualizacao { get; set; }
    }
}
