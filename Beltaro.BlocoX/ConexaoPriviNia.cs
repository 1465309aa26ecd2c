/*
 * Builds an unopened SqlConnection from the server, catalog and credentials held in a DadosAcesso;
 * GetTable is the caller that opens it.
 */
using System.Data.SqlClient;

namespace Beltaro.BlocoX
{
    class ConexaoPriviNia
    {
        public ConexaoPriviNia(DadosAcesso dadosAcesso)
        {
            this.DadosAcesso = dadosAcesso;
        }

        private DadosAcesso DadosAcesso { get; set; }

        public SqlConnection Connection()
        {
            SqlConnection oSqlConn = new SqlConnection();
            string strConnectionString = ConnectionString(DadosAcesso.bWindowsAutentication, DadosAcesso.strUser, DadosAcesso.strPassword,
                                                            DadosAcesso.strSource, DadosAcesso.strCatalog);
            oSqlConn.ConnectionString = strConnectionString;

            return oSqlConn;
        }

        /// <summary>
        /// Chooses between integrated Windows security and a user id/password pair. Both variants
        /// fix the packet size at 4096 bytes and disable persist security info. Values are
        /// concatenated verbatim, e.g. source "SRV" and catalog "LOJA" give "...data
        /// source=SRV;...initial catalog=LOJA;".
        /// </summary>
        public string ConnectionString(bool bWindowsAutentication, string strUser, string strPassword, string strSource, string strCatalog)
        {
            string strConnectionString = "";
            // When true, strUser and strPassword are ignored.
            if (bWindowsAutentication == true)
            {
                strConnectionString = "packet size=4096; " +
                                                "Integrated Security=SSPI ;" +
                                                "data source=" + strSource + ";" +
                                                "persist security info=false; " +
                                                "initial catalog=" + strCatalog + ";";
            }
            else
            {
                strConnectionString = "packet size=4096;" +
                                                "user id=" + strUser + ";" +
                                                "password=" + strPassword + ";" +
                                                "data source=" + strSource + ";" +
                                                "persist security info=false; " +
                                                "initial catalog=" + strCatalog + ";";
            }
            return strConnectionString;
        }
    }
}
