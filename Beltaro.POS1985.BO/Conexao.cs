/*
 * Base for data-access classes: it holds a connection string, opens and closes a SqlConnection
 * kept in the protected con field, and sends errors to the update log only when the download flag
 * given to the constructor is set. Subclasses call AbrirConexaoSQL, build commands on con, then
 * call FecharConexaoSQL. Neither method rethrows, so a failed open or close shows up only in the
 * log.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace Beltaro.POS1985.BO
{
    public class Conexao
    {
        //conexao SQL
        protected SqlConnection con;        //para fazer conexão com o banco
        protected SqlCommand cmd;           //para fazer comandos no banco
        protected SqlDataReader dr;         //data reader
        protected DataTable dt;
        protected SqlDataAdapter dataAdapt;

        private string _connectionStringSQL;

        bool pefetuaDownload;

        public string ConnectionStringSQL
        {
            get { return _connectionStringSQL; }
            set { _connectionStringSQL = value; }
        }

        /// <summary>
        /// Construtor geral
        /// </summary>
        /// <param name="connectionString"></param>
        public Conexao(string connectionString, bool efetuaDownLoad)
        {
            // A null or empty argument is ignored, leaving the connection string null until the
            // property is set.
            if (!string.IsNullOrEmpty(connectionString))
            {
                _connectionStringSQL = connectionString;
            }

            pefetuaDownload = efetuaDownLoad;
        }

        protected void GravaLog(string log)
        {
            // With the flag off, every error passed here is dropped without trace.
            if (pefetuaDownload)
            {
                LogUtil.GravarLogErro(log, true);
            }
        }

        /// <summary>
        /// Abre a conexão
        /// </summary>
        public void AbrirConexaoSQL()
        {
            try
            {
                // Each call builds a new connection and replaces the one held in con.
                con = new SqlConnection(ConnectionStringSQL);
                con.Open();
            }
            catch (Exception exception)
            {
                GravaLog(String.Format("Atualizador automático: Erro ao Abrir conexão com o banco de dados. \n {0} ", exception.Message));
            }
        }

        /// <summary>
        /// Fecha a conexão
        /// </summary>
        protected void FecharConexaoSQL()
        {
            try
            {
                // If AbrirConexaoSQL was never called, con is null, and the resulting exception is
                // caught and logged like any other.
                con.Close();
            }
            catch (Exception exception)
            {
                GravaLog(String.Format("Atualizador automático: Erro ao fechar conexão com o banco de dados. \n {0} ", exception.Message));
            }
        }
    }//Fecha Conexao.cs
}
