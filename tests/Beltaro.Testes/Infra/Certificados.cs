using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Beltaro.Testes.Infra
{
    /// <summary>Certificado autoassinado num PFX feito pelo openssl (-legacy, que o Mono abre).</summary>
    public static class Certificados
    {
        public const string Senha = "1234";

        public static string CriarPfx(string nomeComum)
        {
            var dir = Path.Combine(Path.GetTempPath(), "beltaro-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -days 30 -keyout chave.pem -out cert.pem -subj \"/CN=" + nomeComum + "/O=Beltaro Testes\"");
            Openssl(dir, "pkcs12 -export -legacy -in cert.pem -inkey chave.pem -out cert.pfx -passout pass:" + Senha);
            return Path.Combine(dir, "cert.pfx");
        }

        public static X509Certificate2 Criar(string nomeComum)
        {
            return new X509Certificate2(CriarPfx(nomeComum), Senha, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        private static void Openssl(string dir, string argumentos)
        {
            var p = Process.Start(new ProcessStartInfo("openssl", argumentos)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            var erro = p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException("openssl " + argumentos + ": " + erro.Result);
        }
    }
}
