/*
 * Holds the settings shared by the data-access and logging classes. These are the SQL Server
 * location and credentials read by ConexaoPriviNia, branch, terminal and equipment identifiers,
 * file paths, a Log, and the transaction flags that GetTable sets and reads. Every field starts as
 * an empty string, zero, false or a fresh object, so nothing reads null unless a caller assigns
 * it. One instance is shared by reference, so a flag changed through one GetTable is seen by every
 * other holder of that instance.
 */
using System;
using System.Data.SqlClient;

namespace Beltaro.BlocoX
{
    public class DadosAcesso
    {
        private int m_intTipoArquivo = 0;
        private string m_strUser = "";
        private string m_strPassword = "";
        private bool m_bWindowsAutentication = false;
        private string m_strSource = "";
        private string m_strCatalog = "";
        private string m_strCodigoFilial = "";
        private string m_strTerminal = "";
        private string m_idEquipamento = "";
        private string m_versaoApp = "";
        private string m_NumeroCredenciamento = "";
        private string m_PathPriviNia = "";
        private string m_PathBlocoX = "";
        private string m_strPathBlocoXRecibo = "";
        /// <summary>
        /// Holds DateTime's default value until a caller sets it.
        /// </summary>
        private DateTime m_dtInicio = new DateTime();
        /// <summary>
        /// Created without a connection string. Log only checks that it is non-null before writing
        /// to the database, while GetTable builds its own connections from the credential fields.
        /// </summary>
        private SqlConnection m_cnx = new SqlConnection();
        private Log m_objLog;
        /// <summary>
        /// Set by GetTable.BeginTran and cleared by CommitTran or RollBackTran. The Load methods
        /// read it after a failure to decide whether to call RollBackTran.
        /// </summary>
        private bool m_blnEmTransacao = false;                                  // Em transação
        /// <summary>
        /// Defaults to true, and CommitTran and RollBackTran restore it to true.
        /// </summary>
        private bool m_blnRollBackAutomatico = true;                            // RollBack Automatico caso erro
        public int intTipoArquivo
        {
            get { return m_intTipoArquivo; }
            set { m_intTipoArquivo = value; }
        }
        public bool bWindowsAutentication
        {
            get { return m_bWindowsAutentication; }
            set { m_bWindowsAutentication = value; }
        }
        public DateTime dtInicio
        {
            get { return m_dtInicio; }
            set { m_dtInicio = value; }
        }

        public string strUser
        {
            get { return m_strUser; }
            set { m_strUser = value; }
        }
        public string strPassword
        {
            get { return m_strPassword; }
            set { m_strPassword = value; }
        }
        public string strSource
        {
            get { return m_strSource; }
            set { m_strSource = value; }
        }
        public string strCatalog
        {
            get { return m_strCatalog; }
            set { m_strCatalog = value; }
        }
        public string strCodigoFilial
        {
            get { return m_strCodigoFilial; }
            set { m_strCodigoFilial = value; }
        }
        public string strTerminal
        {
            get { return m_strTerminal; }
            set { m_strTerminal = value; }
        }
        public string stIdEquipamento
        {
            get { return m_idEquipamento; }
            set { m_idEquipamento = value; }
        }
        public string strVersaoApp
        {
            get { return m_versaoApp; }
            set { m_versaoApp = value; }
        }
        public string strNumeroCredenciamento
        {
            get { return m_NumeroCredenciamento; }
            set { m_NumeroCredenciamento = value; }
        }
        public string PathPriviNia
        {
            get { return m_PathPriviNia; }
            set { m_PathPriviNia = value; }
        }
        public string PathBlocoX
        {
            get { return m_PathBlocoX; }
            set { m_PathBlocoX = value; }
        }
        public string PathBlocoXRecibo
        {
            get { return m_strPathBlocoXRecibo; }
            set { m_strPathBlocoXRecibo = value; }
        }

        internal Log objLog
        {
            get { return m_objLog; }
            set { m_objLog = value; }
        }

        public SqlConnection objCnx
        {
            get { return m_cnx; }
            set { m_cnx = value; }
        }

        public bool EmTransacao
        {
            get { return m_blnEmTransacao; }
            set { m_blnEmTransacao = value; }
        }

        public bool RollBackAutomatico
        {
            get { return m_blnRollBackAutomatico; }
            set { m_blnRollBackAutomatico = value; }
        }
    }
}
