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

        public static string CriarPfx(string nomeComum, string senha = Senha)
        {
            var dir = Path.Combine(Path.GetTempPath(), "beltaro-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -days 30 -keyout chave.pem -out cert.pem -subj \"/CN=" + nomeComum + "/O=Beltaro Testes\"");
            Openssl(dir, "pkcs12 -export -legacy -in cert.pem -inkey chave.pem -out cert.pfx -passout pass:" + senha);
            return Path.Combine(dir, "cert.pfx");
        }

        public static X509Certificate2 Criar(string nomeComum)
        {
            return new X509Certificate2(CriarPfx(nomeComum), Senha, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        /// <summary>
        /// Cria um PFX e o instala no repositório "My" do usuário com a chave privada, como a instalação de um PFX no Windows
        /// (no Mono: certmgr -add e -importKey), e devolve o certificado lido do repositório.
        /// O Mono (btls) não associa ao certificado do repositório uma chave com parâmetro iniciado por zero; nesse caso cria outro.
        /// </summary>
        public static X509Certificate2 Instalar(string nomeComum)
        {
            while (true)
            {
                var pfx = CriarPfx(nomeComum);
                var dir = Path.GetDirectoryName(pfx);
                Executar("certmgr", dir, "-add -c -p " + Senha + " My \"" + pfx + "\"");
                Executar("certmgr", dir, "-importKey -c -p " + Senha + " My \"" + pfx + "\"");
                var thumbprint = new X509Certificate2(pfx, Senha).Thumbprint;
                using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    var cert = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false)[0];
                    if (cert.HasPrivateKey) return cert;
                    store.Remove(cert);
                }
            }
        }

        private static void Openssl(string dir, string argumentos) => Executar("openssl", dir, argumentos);

        private static void Executar(string programa, string dir, string argumentos)
        {
            var p = Process.Start(new ProcessStartInfo(programa, argumentos)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            var erro = p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(programa + " " + argumentos + ": " + erro.Result);
        }
    }
}
