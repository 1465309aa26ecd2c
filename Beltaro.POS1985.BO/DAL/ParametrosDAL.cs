/*
 * Loads configuration parameters for this shop and terminal from SQL Server and looks up single
 * values among them. The constructor reads the shop code and terminal from the current user's
 * registry under the given application name. BuscaParametros passes both to the table function
 * dbo.fn_GetParameter and returns its rows. BuscaParametroPorNome then searches that table by
 * name. Callers fetch the table once and pass it to each lookup. The connection, command and
 * adapter members come from the base class Conexao.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using Beltaro.POS1985.BO.MODEL;

namespace Beltaro.POS1985.BO.DAL
{
    public class ParametrosDAL : Conexao
    {
        #region Atributos
        string _connectionStringSQL;
        bool _pefetuaDownload;
        string _AppName;

        string _codigoFilial;
        string _terminal;

        #endregion

        #region Construtores

        public ParametrosDAL(string stringConexaoSQL, bool efetuaDownload, string AppName)
            : base(stringConexaoSQL, efetuaDownload)
        {
            _connectionStringSQL = stringConexaoSQL;
            _pefetuaDownload = efetuaDownload;
            _AppName = AppName;

            // LerRegistro returns an empty string when the value is absent or reading fails, so
            // these fields hold "" rather than null in those cases.
            _codigoFilial = RegistryUtil.LerRegistro("Código da loja", AppName);
            _terminal = RegistryUtil.LerRegistro("Terminal", AppName);

        }

        #endregion

        #region Métodos   

        public DataTable BuscaParametros()
        {
            string strSQL = "SELECT * FROM dbo.fn_GetParameter(@codigoFilial, @terminal, null)";
                                
            try
            {
                AbrirConexaoSQL();

                var tbDados = new DataTable();
                cmd = new SqlCommand(strSQL, con);
                // A null field is sent as DBNull, which passes SQL NULL to the function.
                cmd.Parameters.AddWithValue("@codigoFilial", (object)_codigoFilial ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@terminal", (object)_terminal ?? DBNull.Value);
                dataAdapt = new SqlDataAdapter();
                dataAdapt.SelectCommand = cmd;
                dataAdapt.Fill(tbDados);

                FecharConexaoSQL();
                return tbDados;
            }
            catch (SqlException ex)
            {
                FecharConexaoSQL();
                LogUtil.GravarLogErro(string.Format("Atualizador automático: Erro ao alimentar datatable. \n {0} ", ex.Message), _pefetuaDownload);
            }
            // Reached only after a SqlException has been logged; BuscaParametroPorNome accepts
            // this null and falls back to its default.
            return null;
        }


        public string BuscaParametroPorNome(string parametro, string valorDefault, DataTable parametrosDt )
        {
            try
            {           

                if (parametrosDt != null)
                {
                    // Single quotes are doubled so the name stays inside the filter literal. For
                    // example, Loja'X becomes Parametro = 'Loja''X'. A null name matches rows
                    // whose Parametro is empty.
                    DataRow[] dr = parametrosDt.Select("Parametro = '" + (parametro ?? "").Replace("'", "''") + "'");
                    if (dr.Length == 0)
                    {
                        return valorDefault;
                    }
                    else
                    {
                        // Only the first match is used, reading the third column of the function's
                        // result. A DBNull value yields "" rather than the default.
                        return dr[0].ItemArray[2].ToString().Trim();
                    }
                }
                else
                {
                    return valorDefault;
                }
            }
            catch (SqlException ex)
            {
                LogUtil.GravarLogErro(string.Format("Atualizador automático: Erro ao buscar parametros. \n {0} ", ex.Message), _pefetuaDownload);
                return valorDefault;
            }
        }
      
        #endregion
    }
}
