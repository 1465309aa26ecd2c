// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): programa principal.
// "SqlServer [porta]" escuta TDS em 127.0.0.1 (porta 14330 por padrão) e executa cada pedido no PostgreSQL
// (BELTARO_PG, banco = initial catalog do login). "SqlServer --criar-banco NOME" recria o banco e roda banco/*.sql.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        if (args.Length >= 1 && args[0] == "--criar-banco")
        {
            if (args.Length < 2) { Console.Error.WriteLine("uso: SqlServer --criar-banco NOME"); return 2; }
            try { CriarBanco(args[1]); return 0; }
            catch (Exception ex) { Console.Error.WriteLine("erro ao criar o banco " + args[1] + ": " + (ex is PostgresException pe ? pe.MessageText + " " + pe.Where : ex.Message)); return 1; }
        }
        int porta = args.Length >= 1 && int.TryParse(args[0], out int p) ? p : 14330;
        var escuta = new TcpListener(IPAddress.Loopback, porta);
        escuta.Start();
        Log.Escrever($"SQL Server stand-in (TDS → PostgreSQL) em 127.0.0.1:{porta}");
        while (true)
        {
            var cli = escuta.AcceptTcpClient();
            var con = new ConexaoTds(cli);
            new Thread(con.Executar) { IsBackground = true, Name = "tds" + con.Spid }.Start();
        }
    }

    /// <summary>DROP DATABASE IF EXISTS ... WITH (FORCE); CREATE DATABASE; roda banco/*.sql em ordem de nome.</summary>
    static void CriarBanco(string nome)
    {
        var csb = new NpgsqlConnectionStringBuilder(Sessao.BasePg) { Database = "postgres", Pooling = false };
        using (var c = new NpgsqlConnection(csb.ConnectionString))
        {
            c.Open();
            string id = "\"" + nome.Replace("\"", "\"\"") + "\"";
            new NpgsqlCommand("DROP DATABASE IF EXISTS " + id + " WITH (FORCE)", c).ExecuteNonQuery();
            new NpgsqlCommand("CREATE DATABASE " + id, c).ExecuteNonQuery();
            new NpgsqlCommand("ALTER DATABASE " + id + " SET search_path = dbo, public", c).ExecuteNonQuery();
        }
        csb.Database = nome;
        csb.SearchPath = "dbo,public";
        var dir = Path.Combine(AppContext.BaseDirectory, "banco");
        using var b = new NpgsqlConnection(csb.ConnectionString);
        b.Open();
        foreach (var arq in Directory.GetFiles(dir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
        {
            Console.WriteLine("executando " + Path.GetFileName(arq));
            try { new NpgsqlCommand(File.ReadAllText(arq), b).ExecuteNonQuery(); }
            catch (PostgresException pe) { throw new Exception(Path.GetFileName(arq) + ": " + pe.MessageText + (pe.Position > 0 ? " (posição " + pe.Position + ")" : "") + (pe.Where != null ? " " + pe.Where : ""), pe); }
        }
    }
}
