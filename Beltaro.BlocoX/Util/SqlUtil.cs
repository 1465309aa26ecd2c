/*
 * Runs a SQL text as one transaction on a connection the caller has already opened, returning the
 * affected-row count from ExecuteNonQuery.
 */
using Beltaro.BlocoX.Properties;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.BlocoX.Util
{
    public class SqlUtil
    {
        internal static Log Log { get; set; }
        public static int ExecuteScripts(SqlConnection sqlCon, string command)
        {
            int iRetorno = 0;

            // A null or closed connection is not opened here; the method returns 0 without running
            // anything.
            if (sqlCon != null && sqlCon.State == ConnectionState.Open)
            {
                using (SqlTransaction trans = sqlCon.BeginTransaction())
                {
                    SqlCommand myCommand;
                    myCommand = sqlCon.CreateCommand();
                    myCommand.Connection = sqlCon;

                    // With a null command the text stays empty and ExecuteNonQuery throws
                    // InvalidOperationException, which the catch below does not handle.
                    if (command != null)
                        myCommand.CommandText = command;

                    myCommand.CommandType = CommandType.Text;
                    try
                    {
                        myCommand.Transaction = trans;
                        iRetorno = myCommand.ExecuteNonQuery();
                        trans.Commit();
                    }
                    catch (SqlException ex)
                    {
                        // Only SqlException is caught: the work is rolled back, the message is
                        // logged and 0 is returned, so callers cannot tell a failure from a
                        // statement that touched no rows.
                        trans.Rollback();
                        Log.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.IniciarBXErro, ex.Message, 0);
                    }
                }
            }
            return iRetorno;
        }
    }
}
