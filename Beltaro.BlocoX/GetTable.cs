/*
 * Runs ad-hoc SQL text against the server described by a shared DadosAcesso. Each Load method
 * opens its own connection through ConexaoPriviNia, executes one statement with a default timeout
 * of 120 seconds, and closes the connection. On failure it calls RollBackTran when EmTransacao and
 * RollBackAutomatico are both set, closes the connection, and throws a new exception carrying the
 * step reached, the SQL text and the inner message. BeginTran, CommitTran and RollBackTran only
 * change those flags in DadosAcesso; this code starts or ends no database transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Dapper;

namespace Beltaro.BlocoX
{
    class GetTable
    {
        public bool EmTransacao
        { get { return DadosAcesso.EmTransacao; } }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="dadosAcesso">objeto DadosAcesso que contém os dados de conexão com o SQLServer.</param>
        public GetTable(DadosAcesso dadosAcesso)
        {
            this.DadosAcesso = dadosAcesso;
        }

        private DadosAcesso DadosAcesso { get; set; }

        /// <summary>
        /// Cria conexão com base nas informações da classe DadosDeAcesso.
        /// </summary>
        /// <returns>Conexão instaciada e aberta. Caso erro lança exceção com o erro da conexão.</returns>
        private SqlConnection CriarConexao()
        {
            // Any failure while building or opening the connection is rethrown with the prefix
            // "CriarConexao() " and the original exception as inner exception.
            try
            {
                ConexaoPriviNia objCon = new ConexaoPriviNia(DadosAcesso);
                SqlConnection objCnx = objCon.Connection();
                if (objCnx.State != ConnectionState.Open)
                    objCnx.Open();

                return objCnx;
            }
            catch (Exception ex)
            {
                throw new Exception("CriarConexao() " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Faz o Select e retorna um objeto tipo List
        /// </summary>
        public List<object> LoadSelect(string strInstrucaoSql, int Timeout = -1)
        {
            // strErro names the last step reached and ends up in the thrown message, e.g.
            // "LoadSelect(Query)[SELECT ...] " followed by the inner message.
            string strErro = "";
            SqlConnection objConexao = CriarConexao();
            try
            {
                strErro = "Query";
                // A negative Timeout, including the default -1, becomes 120 seconds. Zero is
                // passed through, and ADO.NET treats zero as no limit.
                if (Timeout < 0)
                    Timeout = 120;

                List<object> retorno;
                // Dapper's non-generic Query is called with no parameters or transaction and
                // buffers every row as a dynamic object.
                retorno = objConexao.Query(strInstrucaoSql, null, null, true, Timeout).ToList();
                objConexao.Close();
                objConexao.Dispose();
                return retorno;
            }
            catch (Exception ex)
            {
                string strRollBack = "";
                // RollBackTran only resets the flags. If it fails, its message is appended rather
                // than replacing the original error.
                if (DadosAcesso.EmTransacao && DadosAcesso.RollBackAutomatico)
                {
                    try
                    {
                        RollBackTran();
                    }
                    catch (Exception exRb)
                    {
                        strRollBack = " Erro rollback: " + exRb.Message;
                    }
                }
                // Close errors are swallowed so that the caller sees the original exception.
                try
                {
                    objConexao.Close();
                    objConexao.Dispose();
                }
                catch (Exception exRb) { }
                throw new Exception("LoadSelect(" + strErro + ")[" + strInstrucaoSql + "] " + ex.Message + strRollBack, ex);
            }
        }

        /// <summary>
        /// Faz o Update
        /// </summary>
        /// <returns>True ou exception</returns>
        public List<object> LoadUpdate(string strInstrucaoSql, int Timeout = -1)
        {
            string strErro = "";

            SqlConnection objConexao = CriarConexao();

            try
            {
                strErro = "new SqlCommand";
                using (SqlCommand cmd = new SqlCommand(strInstrucaoSql, objConexao))
                {
                    strErro = "CommandType";
                    cmd.CommandType = CommandType.Text;

                    if (Timeout < 0)
                        Timeout = 120;
                    // Timeout is never negative after the previous line, so CommandTimeout is
                    // always set.
                    if (Timeout >= 0)
                        cmd.CommandTimeout = Timeout;
                    strErro = "ExecuteScalar";
                    // ExecuteScalar runs the statement and discards any first-column value; on
                    // success the method returns null.
                    cmd.ExecuteScalar();
                    cmd.Dispose();
                }
                objConexao.Close();
                objConexao.Dispose();
                return null;
            }
            catch (Exception ex)
            {
                string strRollBack = "";
                if (DadosAcesso.EmTransacao && DadosAcesso.RollBackAutomatico)
                {
                    try
                    {
                        RollBackTran();
                    }
                    catch (Exception exRb)
                    {
                        strRollBack = " Erro rollback: " + exRb.Message;
                    }
                }
                try
                {
                    objConexao.Close();
                    objConexao.Dispose();
                }
                catch (Exception exRb) { }
                throw new Exception("LoadUpdate(" + strErro + ")[" + strInstrucaoSql + "] " + ex.Message + strRollBack, ex);
            }
        }

        /// <summary>
        /// Faz o Insert
        /// </summary>
        /// <returns>True ou exception</returns>
        public List<object> LoadInsert(string strInstrucaoSql, int Timeout = -1)
        {
            string strErro = "";
            SqlConnection objConexao = CriarConexao();
            try
            {
                strErro = "new StringBuilder";
                // The StringBuilder copies the text unchanged.
                StringBuilder stringBuilder = new StringBuilder(strInstrucaoSql);
                strErro = "new SqlCommand";
                using (SqlCommand cmd = new SqlCommand(stringBuilder.ToString(), objConexao))
                {
                    strErro = "CommandType.Text";
                    cmd.CommandType = CommandType.Text;

                    if (Timeout < 0)
                        Timeout = 120;
                    if (Timeout >= 0)
                        cmd.CommandTimeout = Timeout;
                    strErro = "ExecuteNonQuery()";
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                objConexao.Close();
                objConexao.Dispose();
            }
            catch (Exception ex)
            {
                string strRollBack = "";
                if (DadosAcesso.EmTransacao && DadosAcesso.RollBackAutomatico)
                {
                    try
                    {
                        RollBackTran();
                    }
                    catch (Exception exRb)
                    {
                        strRollBack = " Erro rollback: " + exRb.Message;
                    }
                }
                try
                {
                    objConexao.Close();
                    objConexao.Dispose();
                }
                catch (Exception exRb) { }
                throw new Exception("LoadInsert(" + strErro + ")[" + strInstrucaoSql + "] " + ex.Message + strRollBack, ex);
            }
            // Reached only on success; every failure path throws.
            return null;
        }

        public void BeginTran(bool RollBackAutomatico = true)
        {
            try
            {
                // A nested call leaves the outer call's flags unchanged, e.g. BeginTran(false)
                // followed by BeginTran(true) keeps RollBackAutomatico false.
                if (!DadosAcesso.EmTransacao)
                {
                    DadosAcesso.EmTransacao = true;
                    DadosAcesso.RollBackAutomatico = RollBackAutomatico;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return;
        }

        public void CommitTran()
        {
            try
            {
                if (DadosAcesso.EmTransacao)
                    DadosAcesso.EmTransacao = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Resets RollBackAutomatico to true even when no transaction flag was set.
            DadosAcesso.RollBackAutomatico = true;
        }

        public void RollBackTran()
        {
            try
            {
                // Called by the Load methods after a failure. Like CommitTran, it clears
                // EmTransacao and restores RollBackAutomatico to true.
                if (DadosAcesso.EmTransacao)
                    DadosAcesso.EmTransacao = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            DadosAcesso.RollBackAutomatico = true;
        }
    }
}
