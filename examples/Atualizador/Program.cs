// Exemplo: a parte do programa atualizador do PDV que usa os objetos de negócio (Beltaro.POS1985.BO).
// Uso: mono Atualizador.exe <AppName> <senha do banco>
// Lê do registro (HKCU\Software\Beltaro Sistemas\<AppName>) o que a instalação do PDV gravou:
// "Default directory", "Server", "Windows authentication", "User name", "Database", "Código da loja", "Terminal".
using System;
using System.Data;
using System.Data.SqlClient;
using Beltaro.POS1985.BO;
using Beltaro.POS1985.BO.DAL;
using Beltaro.POS1985.BO.MODEL;

class Program
{
    static void Main(string[] args)
    {
        var infra = new Infra { AppName = args[0], LxHash = args[1] };
        infra.LimparAmbiente();

        var conexao = new SqlConnectionStringBuilder
        {
            DataSource = RegistryUtil.LerRegistro("Server", infra.AppName),
            InitialCatalog = RegistryUtil.LerRegistro("Database", infra.AppName),
            UserID = RegistryUtil.LerRegistro("User name", infra.AppName),
            Password = infra.LxHash
        }.ConnectionString;

        Console.WriteLine("Parâmetros:");
        foreach (DataRow parametro in new ParametrosDAL(conexao, true, infra.AppName).BuscaParametros().Rows)
            Console.WriteLine("  " + parametro[0] + " = " + parametro[2]);

        var local = new LocalInformationDAL(conexao, true, infra.AppName).LoadLocalInformation();
        Console.WriteLine("Loja:");
        foreach (DataColumn coluna in local.Columns)
            Console.WriteLine("  " + coluna.ColumnName + " = " + local.Rows[0][coluna]);
    }
}
