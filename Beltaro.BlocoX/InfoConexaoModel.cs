/*
 * Holds SQL Server connection details, the assembled connection string and a connection object
 * together.
 */
using System.Data.SqlClient;

namespace Beltaro.BlocoX
{
    public class InfoConexaoModel
    {
        public string Servidor;
        public string BD;
        public string Usuario;
        public string Senha;
        public bool AW;
        public string ConnectionString;
        public SqlConnection objCon;
    }
}
