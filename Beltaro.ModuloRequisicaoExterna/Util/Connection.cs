using System.Data.SqlClient;

namespace Beltaro.ModuloRequisicaoExterna.Util
{
    public class Connection
    {
        private readonly string connectionString;

        public Connection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public SqlConnection getConn()
        {
            return new SqlConnection(connectionString);
        }
    }
}
