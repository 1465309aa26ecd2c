/*
 * Loads identification and address data for the store code held in the registry, as a DataTable
 * built from LOJAS_VAREJO joined to CADASTRO_CLI_FOR and FILIAIS. It relies on the base class for
 * the connection and for the open and close calls. It returns null rather than throwing when no
 * store code is set or the query raises a SqlException.
 */
using Beltaro.POS1985.BO.MODEL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.POS1985.BO
{
    public class LocalInformationDAL : Conexao
    {

        private string _connectionStringSQL;
        private bool _pefetuaDownload;
        private string _codigoFilial;
        private string _terminal;
        private string _AppName;

        public LocalInformationDAL(string stringConexaoSQL, bool efetuaDownload, string AppName) : base(stringConexaoSQL, efetuaDownload)
        {
            _connectionStringSQL = stringConexaoSQL;
            _pefetuaDownload = efetuaDownload;
            _AppName = AppName;
            // Store code and terminal are read once here, so later registry changes are not seen
            // by this instance.
            _codigoFilial = RegistryUtil.LerRegistro("Código da loja", AppName);
            _terminal = RegistryUtil.LerRegistro("Terminal", AppName);
        }

        public DataTable LoadLocalInformation()
        {
            if (!string.IsNullOrEmpty(_codigoFilial))
            {
                try
                {
                    AbrirConexaoSQL();

                    // isnull turns missing values into empty strings, so callers get '' instead of
                    // DBNull for these columns. VERSAO_SQL keeps the first two characters of the
                    // server version and strips any dot: "15.0.2000.5" gives "15" and "9.00.5000"
                    // gives "9".
                    string Comando = "SELECT isnull(A.CODIGO_FILIAL,'') CODIGO_FILIAL, " +
                              "isnull(A.FILIAL,'') FILIAL, " +
                              "isnull(B.UF,'') UF, " +
                              "isnull(B.CIDADE,'') CIDADE, " +
                              "isnull(B.DDD1,'') DDD1, " +
                              "isnull(B.RAZAO_SOCIAL,'') RAZAO_SOCIAL, " +
	                          "isnull(B.INDICADOR_FISCAL_TERCEIRO ,'')INDICADOR_FISCAL_TERCEIRO, " +
                              "isnull(D.EMPRESA,'')EMPRESA, " +
                              "isnull(B.ENDERECO,'')ENDERECO, " +
                              "isnull(B.CGC_CPF,'')CGC_CPF," +
                              "isnull(B.RG_IE,'')RG_IE, " +
                              "isnull(B.EMAIL,'')EMAIL, " +
                              "isnull(D.REDE_LOJAS,'')REDE_LOJAS  ," +
                              "replace(left(convert(Varchar(50), SERVERPROPERTY('ProductVersion')),2),'.','') AS VERSAO_SQL " +

                             "FROM LOJAS_VAREJO A " +
                             "INNER JOIN CADASTRO_CLI_FOR B ON A.FILIAL = B.NOME_CLIFOR " +
                             "LEFT JOIN FILIAIS D ON A.FILIAL = D.FILIAL " +

                             "WHERE A.CODIGO_FILIAL = @codigoFilial ";

                    DataTable dtInfo = new DataTable();
                    cmd = new SqlCommand(Comando, con);
                    // The store code goes in as a parameter, not concatenated into the SQL text.
                    cmd.Parameters.AddWithValue("@codigoFilial", _codigoFilial);
                    dataAdapt = new SqlDataAdapter();
                    dataAdapt.SelectCommand = cmd;
                    // Fill opens the connection itself if it is closed, and adds one row for each
                    // row the joins produce.
                    dataAdapt.Fill(dtInfo);

                    FecharConexaoSQL();

                    return dtInfo;
                }
                catch (SqlException exception)
                {
                    LogUtil.GravarLogErro(String.Format("Atualizador automático: Nao foi possivel executar o método LoadLocalInformation. \n {0} ", exception.Message), _pefetuaDownload);
                }
                finally
                {
                    // Runs on both the success and the error path; closing a connection that is
                    // already closed does not throw.
                    FecharConexaoSQL();
                }

                return null;
            }

            return null;

        }



    }
}
