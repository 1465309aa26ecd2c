using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Beltaro.Testes.Infra
{
    /// <summary>Sobe os stand-ins de stubs/ (uma vez por execução) e cria os bancos de teste.</summary>
    public static class Servicos
    {
        public const int PortaSqlServer = 14330;
        private static readonly object trava = new object();

        public static string Raiz
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Beltaro.sln")))
                    dir = dir.Parent;
                return dir?.FullName ?? throw new InvalidOperationException("Beltaro.sln não encontrado");
            }
        }

        public static string Stub(string projeto)
        {
            foreach (var config in new[] { "Debug", "Release" })
            {
                var dll = Path.Combine(Raiz, "stubs", projeto, "bin", config, "net10.0", projeto + ".dll");
                if (File.Exists(dll)) return dll;
            }
            throw new FileNotFoundException("Stand-in não compilado: " + projeto);
        }

        /// <summary>Inicia o stand-in (dotnet &lt;dll&gt; porta) se a porta ainda não responde.</summary>
        public static void Garantir(string projeto, int porta)
        {
            lock (trava)
            {
                if (Responde(porta)) return;
                var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Stub(projeto) + "\" " + porta)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                p.OutputDataReceived += (s, e) => { };
                p.ErrorDataReceived += (s, e) => { };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                EventHandler encerrar = (s, e) => { try { p.Kill(); } catch { } };
                AppDomain.CurrentDomain.ProcessExit += encerrar;
                AppDomain.CurrentDomain.DomainUnload += encerrar;
                for (int i = 0; i < 300 && !Responde(porta); i++) Thread.Sleep(100);
                if (!Responde(porta)) throw new InvalidOperationException(projeto + " não respondeu na porta " + porta);
            }
        }

        public static bool Responde(int porta)
        {
            try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", porta); return true; } }
            catch (SocketException) { return false; }
        }

        /// <summary>Recria o banco de dados (PostgreSQL atrás do stand-in) e devolve a string de conexão SQL Server.</summary>
        public static string CriarBanco(string nome)
        {
            Garantir("SqlServer", PortaSqlServer);
            var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Stub("SqlServer") + "\" --criar-banco " + nome)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            var erro = p.StandardError.ReadToEndAsync();
            var saida = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException("--criar-banco " + nome + ": " + saida + erro.Result);
            // O banco antigo caiu com as conexões: as que estão no pool do SqlClient não servem mais.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            return ConnectionString(nome);
        }

        /// <summary>Executa T-SQL no banco de teste pelo stand-in (dados de teste).</summary>
        public static void Executar(string connectionString, string sql)
        {
            using (var con = new System.Data.SqlClient.SqlConnection(connectionString))
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, con))
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public static object Valor(string connectionString, string sql)
        {
            using (var con = new System.Data.SqlClient.SqlConnection(connectionString))
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, con))
            {
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static string ConnectionString(string banco)
        {
            return "data source=127.0.0.1," + PortaSqlServer + ";initial catalog=" + banco + ";user id=sa;password=sa;persist security info=false;";
        }
    }
}
