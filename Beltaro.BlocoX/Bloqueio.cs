/*
 * Serializes stock processing across machines by using a SQL Server global temporary table as a
 * lock. BloquearProcessamentoEstoque creates the table on a connection that it keeps open.
 * DesbloquearProcessamentoEstoque drops the table and discards that connection. The lock lasts
 * only as long as that session, because a global temporary table is removed when the session that
 * created it ends. Calls must therefore pair up on the same instance: lock, do the work, then
 * unlock.
 */
using System.Data;
using System.Data.SqlClient;
using Beltaro.BlocoX.Util;

namespace Beltaro.BlocoX
{
    public class Bloqueio
    {
        /// <summary>
        /// Stays open between the lock and unlock calls while the lock is held. It is set to null
        /// after unlocking and rebuilt on the next lock attempt.
        /// </summary>
        private SqlConnection conn;
        private bool BloqueioRealizado { get; set; }
        private string ConnectionString { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        public Bloqueio()
        {
            ConnectionString = ConnectionStringUtil.GetConnectionString();
            // Appended directly to whatever text ConnectionStringUtil returns.
            ConnectionString += "MultipleActiveResultSets = True";
            conn = new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Tenta bloqueio e retorna sucesso
        /// </summary>
        /// <returns></returns>
        public bool BloquearProcessamentoEstoque()
        {
            // Once the lock is held, repeated calls on the same instance return true without
            // touching the database.
            if (BloqueioRealizado)
            {
                return true;
            }

            if (conn == null)
            {
                conn = new SqlConnection(ConnectionString);
            }

            // CREATE TABLE fails if another session already created the table, so the INSERT never
            // runs and the catch reports false. The inserted row records terminal '001' and the
            // caller's HOST_NAME().
            string cmdText = "DECLARE @OBJECT_ID INT; " +
                             " DECLARE @HOSTNAME VARCHAR(25) " +
                             " SET @HOSTNAME = HOST_NAME() " +
                             " SET @OBJECT_ID = OBJECT_ID(N'TEMPDB..##TB_PROCESSAMENTO_ESTOQUE'); " +
                             "      CREATE TABLE ##TB_PROCESSAMENTO_ESTOQUE(TERMINAL CHAR(3), HOSTNAME VARCHAR(25)) " +
                             "      INSERT INTO ##TB_PROCESSAMENTO_ESTOQUE " +
                             "      VALUES('001', @HOSTNAME) ";

            // Open sits outside the try, so a connection failure propagates to the caller instead
            // of returning false.
            if (conn.State != ConnectionState.Open)
                conn.Open();
            try
            {
                using (SqlCommand cmd = new SqlCommand(cmdText, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                BloqueioRealizado = true;
            }
            catch (System.Exception)
            {
                BloqueioRealizado = false;
                // Closing on failure ends this session; nothing was created on it.
                conn.Close();
            }
            return BloqueioRealizado;
        }

        /// <summary>
        /// Desbloqueio
        /// </summary>
        public void DesbloquearProcessamentoEstoque()
        {
            if (BloqueioRealizado == true)
            {
                string cmdText = " DECLARE @OBJECT_ID INT; " +
                                 " DECLARE @HOSTNAME VARCHAR(25) " +
                                 " SET @HOSTNAME = HOST_NAME() " +
                                 " SET @OBJECT_ID = OBJECT_ID(N'TEMPDB..##TB_PROCESSAMENTO_ESTOQUE'); " +
                                 " IF @OBJECT_ID IS NOT NULL " +
                                 " begin; " +
                                 " drop table ##TB_PROCESSAMENTO_ESTOQUE " +
                                 " end;";
                // If the drop fails, the exception propagates before the reset below.
                // BloqueioRealizado stays true and the connection stays open, so a later call
                // tries the drop again.
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                // A null connection makes the next lock attempt build a fresh one from
                // ConnectionString.
                conn = null;
            }
            BloqueioRealizado = false;
        }
    }
}
