using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using System;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// Classe referente aos arquivos gerados
    /// </summary>
    internal class Md_BlocoXArquivo
    {
        /// <summary>
        /// Membros internos
        /// </summary>
        private bool m_PermiteTrocarArquivo = true;
        /// <summary>
        /// These are backing fields for the properties whose setters rebuild NOME_ARQUIVO. Writing
        /// a field directly skips that rebuild.
        /// </summary>
        string m_strTipoArquivo;
        string m_strIdEquipamento;
        int m_intCRZ;
        DateTime m_dteDataMes;
        string m_strNomeArquivo;
        bool m_blnPermiteGerarVazio;

        /// <summary>
        /// Momento do último acesso a SEFAZ pela ferramenta
        /// </summary>
        public DateTime MomentoUltAcessoSEFAZ { get; set; }

        /// <summary>
        /// Momento do primeiro acesso a SEFAZ pela ferramenta
        /// </summary>
        public DateTime MomentoPrimeiroAcessoSEFAZ { get; set; }

        /// <summary>
        /// Gets or sets the i d_ blo c o x.
        /// </summary>
        /// <value>The i d_ blo c o x.</value>
        public int ID_BLOCOX { get; set; }

        /// <summary>
        /// Gets or sets the tipo arquivo.
        /// </summary>
        /// <value>The tipo arquivo.</value>
        public string TIPO_ARQUIVO
        {
            get { return m_strTipoArquivo; }
            set
            {
                m_strTipoArquivo = value;
                // Every setter recomputes the name, so the parts can be set in any order. The name
                // stays empty until every part its type needs is present.
                AtualizarNomeArquivo();
            }
        }

        /// <summary>
        /// Gets or sets the id equipamento.
        /// </summary>
        /// <value>The id equipamento.</value>
        public string ID_EQUIPAMENTO
        {
            get { return m_strIdEquipamento; }
            set
            {
                m_strIdEquipamento = value;
                // If TIPO_ARQUIVO is "RZ", setting this to null throws NullReferenceException at
                // the Length check in AtualizarNomeArquivo.
                AtualizarNomeArquivo();
            }
        }

        /// <summary>
        /// Gets or sets the cr O.
        /// </summary>
        /// <value>The cr O.</value>
        public int CRO { get; set; }

        /// <summary>
        /// Gets or sets the cr Z.
        /// </summary>
        /// <value>The cr Z.</value>
        public int CRZ
        {
            get { return m_intCRZ; }
            set
            {
                m_intCRZ = value;
                AtualizarNomeArquivo();
            }
        }

        /// <summary>
        /// Gets or sets the data mes.
        /// </summary>
        /// <value>The data mes.</value>
        public DateTime DATA_MES
        {
            get { return m_dteDataMes; }
            set
            {
                m_dteDataMes = value;
                AtualizarNomeArquivo();
            }
        }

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
        /// Gets or sets the obriga regerar.
        /// </summary>
        /// <value>The obriga regerar.</value>
        public bool OBRIGA_REGERAR { get; set; }

        /// <summary>
        /// Gets or sets the obj arq bx.
        /// </summary>
        /// <value>
        /// The obj arq bx.
        /// </value>
        public IBlocoX objArqBX { get; set; }

        /// <summary>
        /// Atributo somente leitura que retorna o nome do arquivo associado a esta instância de m d_ BX arquivos
        /// </summary>
        /// <value>The nom e_ arquivo.</value>
        public string NOME_ARQUIVO
        {
            // This is read-only and derived only from TIPO_ARQUIVO, ID_EQUIPAMENTO, CRZ and
            // DATA_MES.
            get { return m_strNomeArquivo; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [permite trocar arquivo].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [permite trocar arquivo]; otherwise, <c>false</c>.
        /// </value>
        public bool PermiteTrocarArquivo { get { return m_PermiteTrocarArquivo; } set { m_PermiteTrocarArquivo = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether [permite gerar vazio].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [permite gerar vazio]; otherwise, <c>false</c>.
        /// </value>
        public bool PermiteGerarVazio
        {
            get { return m_blnPermiteGerarVazio; }
            set { m_blnPermiteGerarVazio = value; }
        }

        /// <summary>
        /// Construtor opcional com inicialização de propriedades
        /// </summary>
        public Md_BlocoXArquivo()
        {
            // ID_BLOCOX, SITUACAO and COD_RET_SEFAZ start at -1 rather than 0, so a 0 read back
            // was set explicitly.
            ID_BLOCOX = -1;
            // Fields are filled directly so no setter rebuilds the name from a half-built state.
            // The empty strings keep the Length check from meeting null.
            m_strTipoArquivo = "";
            m_strIdEquipamento = "";
            CRO = 0;
            m_intCRZ = 0;
            SITUACAO = -1;
            COD_RET_SEFAZ = -1;
            MSG_RET_SEFAZ = "";
            RECIBO = "";
            OBRIGA_REGERAR = false;
            m_strNomeArquivo = "";
            // DateTime.MinValue is the "no date" value that AtualizarNomeArquivo tests for.
            m_dteDataMes = DateTime.MinValue;
            MomentoUltAcessoSEFAZ = DateTime.MinValue;
            MomentoPrimeiroAcessoSEFAZ = DateTime.MinValue;
            m_blnPermiteGerarVazio = false;
        }

        /// <summary>
        /// Método privado para atualizar o nome do arquivo
        /// </summary>
        private void AtualizarNomeArquivo()
        {
            // The name is cleared first, so any other type (the comparison is case-sensitive, so
            // "rz" counts) or any missing part leaves it empty.
            m_strNomeArquivo = "";
            if (m_strTipoArquivo == "RZ")
            {
                // CRZ must be positive; zero or a negative CRZ leaves the name empty.
                if (m_strIdEquipamento.Length > 0 && m_intCRZ > 0 && m_dteDataMes != DateTime.MinValue)
                {
                    // The date gives 8 digits and CRZ is padded to 4, so CRZ 7 becomes "0007". A
                    // CRZ above 9999 keeps all its digits and lengthens the name.
                    m_strNomeArquivo = "RZ" + m_strIdEquipamento + m_dteDataMes.ToString("yyyyMMdd") + m_intCRZ.ToString("0000") + ".xml";
                }
            }
            else if (m_strTipoArquivo == "EM")
            {
                if (m_dteDataMes != DateTime.MinValue)
                {
                    // Only year and month are used, so every day of the same month gives the same
                    // "EM" + 6 digits + ".xml" name.
                    m_strNomeArquivo = "EM" + m_dteDataMes.ToString("yyyyMM") + ".xml";
                }
            }
        }
    }
}
