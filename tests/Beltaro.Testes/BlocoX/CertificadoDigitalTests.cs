using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Beltaro.BlocoX;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using Beltaro.Testes.Infra;
using Xunit;

namespace Beltaro.Testes.BlocoX
{
    public class CertificadoDigitalTests
    {
        [Fact]
        public void AssinarXmlProduzAssinaturaQueVerifyXmlConfereEAlteracaoDerruba()
        {
            var cert = Certificados.Criar("Loja Assinatura");
            var assinado = CertificadoDigital.AssinarXml("<BLocoX_ReducaoZ><Mensagem><Valor>10.00</Valor></Mensagem></BLocoX_ReducaoZ>", cert);

            var doc = new XmlDocument();
            doc.LoadXml(assinado);
            Assert.True(CertificadoDigital.VerifyXml(doc, cert.GetRSAPublicKey()));
            Assert.Equal(assinado, CertificadoDigital.AssinarXml(assinado, cert)); // já assinado: volta como está

            doc.GetElementsByTagName("Valor")[0].InnerText = "99.00";
            Assert.False(CertificadoDigital.VerifyXml(doc, cert.GetRSAPublicKey()));
        }

        [Fact]
        public void VerifyXmlSemAssinaturaFalha()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<BLocoX_Estoque><Mensagem/></BLocoX_Estoque>");
            Assert.Throws<CryptographicException>(() => CertificadoDigital.VerifyXml(doc, Certificados.Criar("Loja Sem").GetRSAPublicKey()));
        }

        [Fact]
        public void GerarCadeiaDeCertificadosGravaOCertificadoSemAChavePrivada()
        {
            var pfx = Certificados.CriarPfx("Loja Cadeia", ""); // PFX sem senha, com a chave privada
            var cert = new X509Certificate2(pfx);
            var arquivo = Path.GetDirectoryName(typeof(CertificadoDigital).Assembly.Location) + @"\Certificados\Certificado_" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            File.Delete(arquivo);

            CertificadoDigital.SetarCertificado(pfx);
            new CertificadoDigital().GerarCadeiaDeCertificados();

            var gravado = CertificadoDigital.RetornarCertificadoDigitalConvertidoDeBase64(File.ReadAllText(arquivo));
            Assert.Equal(cert.Thumbprint, gravado.Thumbprint);
            Assert.False(gravado.HasPrivateKey);
        }

        [Fact]
        public void ObterCertificadosEBuscarCertificadoAchamCertificadoDoRepositorioDoUsuario()
        {
            var nome = "Loja Repositorio " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var cert = Certificados.Criar(nome);
            // No Windows o repositório da máquina sempre existe; no Mono ele nasce na primeira abertura para escrita.
            using (var maquina = new X509Store(StoreName.My, StoreLocation.LocalMachine)) maquina.Open(OpenFlags.ReadWrite);
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(cert);
            }
            try
            {
                var lista = new Main().ObterCertificados(nome.ToLower(), false);
                Assert.Contains(cert.Subject + "\r" + cert.NotBefore.ToString("dd/MM/yyyy HH:mm:ss") + "\r" + cert.NotAfter.ToString("dd/MM/yyyy HH:mm:ss") + "\n", lista);
                Assert.DoesNotContain(cert.Subject, new Main().ObterCertificados("outra loja", false));
                Assert.Equal(cert.Thumbprint, CertificadoDigital.BuscarCertificado(cert.Subject).Thumbprint);
            }
            finally
            {
                using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Remove(cert);
                }
            }
        }
    }
}
