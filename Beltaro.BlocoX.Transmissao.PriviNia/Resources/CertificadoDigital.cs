/*
 * Works with X.509 certificates from the Windows personal (My) stores and with XML-DSig
 * signatures. Lookups try the current-user store first and fall back to the local-machine store.
 * AssinarXml signs a whole document with an enveloped RSA signature, and VerifyXml checks one
 * against a given key. Certificates are turned into PEM text and back, and chain members can be
 * appended as PEM to a daily file beside the assembly. Static state is shared by every caller:
 * m_InfoLog collects step markers for error messages, and SetarCertificado must set Certificado
 * before GerarCadeiaDeCertificados uses it.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.DTO;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Resources
{
    public class CertificadoDigital : ICertificadoDigital
    {
        #region Variaveis
        string strRetorno = "";
        private X509Chain certificateChains;
        /// <summary>
        /// Date-and-time format for the two validity columns in the ObterCertificados output.
        /// </summary>
        private static string FormatoData = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Trace text kept across static calls: BuscarCertificado appends its outcome, while
        /// AssinarXml restarts it and adds a marker after each completed step.
        /// </summary>
        static string m_InfoLog = "";
        #endregion

        # region GetSet
        /// <summary>
        /// Holds the chain built last by ObterCadeiaDeCertificados or
        /// RetornarListaDeCadeiaDeCertificados; each of those calls replaces it.
        /// </summary>
        public X509Chain CertificateChains
        {
            get { return certificateChains; }
            set { certificateChains = value; }
        }

        /// <summary>
        /// Certificate loaded from a file by SetarCertificado; GerarCadeiaDeCertificados builds its
        /// chain from this value.
        /// </summary>
        private static X509Certificate2 Certificado { get; set; }
        #endregion

        /// <summary>
        /// Matches certificateName against the full subject distinguished name, with validOnly
        /// false so expired or untrusted certificates still match. It returns the first hit, or
        /// null when neither store has one. Store errors are rethrown as a new Exception carrying
        /// the name and only the original message.
        /// </summary>
        public static X509Certificate2 BuscarCertificado(string certificateName)
        {
            try
            {
                X509Certificate2 certificate = null;

                X509Store store;
                string statusCertificado = "não encontrou";
                // Na loja do usuário
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly makes Open fail instead of creating a missing store.
                store.Open(OpenFlags.OpenExistingOnly);
                certificate =
                    store.Certificates
                        .Find(X509FindType.FindBySubjectDistinguishedName, certificateName, false)
                        .OfType<X509Certificate2>()
                        .AsEnumerable()
                        .FirstOrDefault();
                store.Close();

                // Na loja do computador
                if (certificate == null)
                {
                    store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.OpenExistingOnly);
                    certificate =
                        store.Certificates
                            .Find(X509FindType.FindBySubjectDistinguishedName, certificateName, false)
                            .OfType<X509Certificate2>()
                            .AsEnumerable()
                            .FirstOrDefault();
                    store.Close();

                    if (certificate != null)
                    {
                        statusCertificado = "Encontrou para o computador";
                    }
                }
                else
                {
                    statusCertificado = "Encontrou para o usuário";
                }
                m_InfoLog = m_InfoLog + "[BuscarCertificado(" + certificateName + ")=" + statusCertificado + "]";

                return certificate;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao tentar buscar o certificado " + certificateName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Any load failure is rethrown with the path put in front of the original message.
        /// </summary>
        public static void SetarCertificado(string rootPath)
        {
            try
            {
                Certificado = new X509Certificate2(rootPath);
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao tentar buscar o certificado no caminho " + rootPath + ex.Message);
            }
        }

        /// <summary>
        /// Reference Uri "" covers the whole document, and the enveloped transform leaves the
        /// Signature element out of the digest, so appending it afterwards does not break the
        /// signature. KeyInfo carries the certificate for the receiver. On failure the message
        /// includes m_InfoLog; for example, "AssinarXML=[LoadXML][SigningKey]" shows that the step
        /// after SigningKey failed.
        /// </summary>
        public static string AssinarXml(string xml, X509Certificate2 certificate = null)
        {
            m_InfoLog = "AssinarXML=";
            // Without a private key, SigningKey stays null and ComputeSignature throws, which the
            // catch below reports.
            RSA privateKey = certificate.HasPrivateKey ? certificate.GetRSAPrivateKey() : null;

            try
            {
                // With PreserveWhitespace false, whitespace-only nodes are dropped on load, so the
                // digest and the returned InnerXml both use the compacted text.
                var doc = new XmlDocument { PreserveWhitespace = false };
                doc.LoadXml(xml);
                m_InfoLog += "[LoadXML]";

                // A document that already holds a SignedInfo with text is returned without a
                // second signature; an empty SignedInfo element does not count as signed.
                if (doc.GetElementsByTagName("SignedInfo").Count > 0 && !string.IsNullOrEmpty(doc.GetElementsByTagName("SignedInfo")[0].InnerText))
                {
                    m_InfoLog += "[já estava assinado]";
                    return doc.InnerXml;
                }

                var signedXml = new SignedXml(doc) { SigningKey = privateKey };
                m_InfoLog += "[SigningKey]";

                var reference = new Reference { Uri = "" };
                var envelopedSignature = new XmlDsigEnvelopedSignatureTransform();
                reference.AddTransform(envelopedSignature);

                signedXml.AddReference(reference);
                m_InfoLog += "[AddReference]";

                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificate));
                m_InfoLog += "[AddClause]";

                signedXml.KeyInfo = keyInfo;
                m_InfoLog += "[KeyInfo]";

                signedXml.ComputeSignature();
                m_InfoLog += "[ComputeSignature]";

                XmlElement xmlSignature = signedXml.GetXml();
                m_InfoLog += "[GetXml]";

                // ImportNode copies the signature element into doc, which AppendChild needs; the
                // signature becomes the last child of the root.
                doc.DocumentElement?.AppendChild(doc.ImportNode(xmlSignature, true));
                m_InfoLog += "[AppendChild]";
                return doc.InnerXml;
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao tentar assinar um XML: (" + m_InfoLog + ") " + ex.Message);
            }
        }

        /// <summary>
        /// Returns one entry per certificate: subject, NotBefore and NotAfter, separated by
        /// carriage returns and ended by a line feed. The filter is a case-insensitive substring
        /// test on the subject after trimming trailing spaces, and an empty filter takes every
        /// certificate. With blnValido, FindByTimeValid with validOnly true keeps only certificates
        /// valid now that also pass validation.
        /// </summary>
        public string ObterCertificados(string strFiltro, bool blnValido)
        {
            try
            {
                string strRetorno = "";
                // Faz o tratamento para a loja de currentuser
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection;
                if (blnValido)
                {
                    collection = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, true);
                }
                else
                {
                    collection = store.Certificates;
                }

                string strMaiuscula = strFiltro.TrimEnd().ToUpper();
                X509Certificate2Enumerator enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 certificadoUsuario = enumerator.Current;
                    string strNome = certificadoUsuario.Subject;
                    if (strMaiuscula.Length > 0)
                    {
                        if (strNome.ToUpper().Contains(strMaiuscula))
                        {
                            strRetorno += strNome + "\r" + certificadoUsuario.NotBefore.ToString(FormatoData) + "\r" + certificadoUsuario.NotAfter.ToString(FormatoData) + "\n";
                        }
                    }
                    else
                    {
                        strRetorno += strNome + "\r" + certificadoUsuario.NotBefore.ToString(FormatoData) + "\r" + certificadoUsuario.NotAfter.ToString(FormatoData) + "\n";
                    }
                }

                store.Close();

                //Faz o tratamento para a loja de localmachine
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.OpenExistingOnly);
                if (blnValido)
                {
                    collection = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, true);
                }
                else
                {
                    collection = store.Certificates;
                }
                enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 certificadoComputador = enumerator.Current;
                    string strNome = certificadoComputador.Subject;
                    if (strMaiuscula.Length > 0)
                    {
                        // A subject already present in the text gathered from the user store is
                        // not added again, so a certificate held in both stores is listed once.
                        if (strNome.ToUpper().Contains(strMaiuscula) && !strRetorno.Contains(strNome))
                        {
                            strRetorno += strNome + "\r" + certificadoComputador.NotBefore.ToString(FormatoData) + "\r" + certificadoComputador.NotAfter.ToString(FormatoData) + "\n";
                        }
                    }
                    else
                    {
                        if (!strRetorno.Contains(strNome))
                        {
                            strRetorno += strNome + "\r" + certificadoComputador.NotBefore.ToString(FormatoData) + "\r" + certificadoComputador.NotAfter.ToString(FormatoData) + "\n";
                        }
                    }
                }
                store.Close();

                return strRetorno;
            }
            catch (Exception ex)
            {
                // Names the search criteria in the message; for example, blnValido true and filter
                // "ABC" give "buscar certificados válidos com o filtro 'ABC'".
                string strValidos = "";
                if (blnValido)
                {
                    strValidos = " válidos";
                }

                if (strFiltro.Length > 0)
                {
                    strValidos = strValidos + " com o filtro '" + strFiltro + "'";
                }
                throw new Exception("Ocorreu um erro ao tentar buscar certificados" + strValidos + ": " + ex.Message);
            }
        }
        /// <summary>
        /// Online revocation mode fetches revocation lists over the network while building. The
        /// Boolean from Build is not checked, so the returned chain holds whatever elements were
        /// found even when validation fails.
        /// </summary>
        public X509Chain ObterCadeiaDeCertificados(X509Certificate2 Certificado)
        {
            CertificateChains = new X509Chain();

            //Enable Certificate revocation list (CRL) online checks.  
            CertificateChains.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            CertificateChains.Build(Certificado);
            return CertificateChains;
        }

        /// <summary>
        /// SetarCertificado must run first. For each chain element, from the certificate up towards
        /// the root, this ensures the Certificados folder exists and appends that element's PEM
        /// text to today's file.
        /// </summary>
        public void GerarCadeiaDeCertificados()
        {
            CertificateChains = ObterCadeiaDeCertificados(Certificado);

            foreach (X509ChainElement chain in CertificateChains.ChainElements)
            {
                CriarDiretorioCertificado();
                string sConteudoArquivo = ExportCertToBase64(chain.Certificate);
                GerarArquivoDeCertificadoCriptografado(sConteudoArquivo);
            }
        }

        public List<CertificadoDigitalDTO> RetornarListaDeCadeiaDeCertificados(X509Certificate2 certificado)
        {

            // A null certificate is rejected before any chain is built.
            if (certificado == null)
            {
                throw new Exception("Antes de prosseguir será necessário informar um certificado válido na pesquisa.");
            }
            List<CertificadoDigitalDTO> certificados = new List<CertificadoDigitalDTO>();

            CertificateChains = new X509Chain();

            //Enable Certificate revocation list (CRL) online checks.  
            CertificateChains.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            CertificateChains.Build(certificado);

            foreach (X509ChainElement chain in CertificateChains.ChainElements)
            {
                CriarDiretorioCertificado();
                string sConteudoArquivo = ExportCertToBase64(chain.Certificate);
            }

            return certificados;
        }

        /// <summary>
        /// The folder sits beside the executing assembly and is created only when missing;
        /// GerarArquivoDeCertificadoCriptografado writes into it.
        /// </summary>
        private void CriarDiretorioCertificado()
        {
            string sCaminhoAssembly = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            string diretorioCertificado = sCaminhoAssembly + @"\Certificados";

            if (!Directory.Exists(diretorioCertificado))
            {
                Directory.CreateDirectory(diretorioCertificado);
            }
        }

        /// <summary>
        /// Appends to Certificados\Certificado_ followed by the current date as yyyyMMdd and .txt,
        /// so all calls on one day share a file. A failed write is retried once after one second,
        /// and a second failure is rethrown with only its message.
        /// </summary>
        private void GerarArquivoDeCertificadoCriptografado(string sConteudoArquivo)
        {
            string sCaminhoAssembly = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            string diretorioCertificados = sCaminhoAssembly + @"\Certificados";
            string nomeCertificados = "Certificado_" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            string sPath = diretorioCertificados + @"\" + nomeCertificados;

            if (!File.Exists(sPath))
            {
                // Create a file to write to.
                File.Create(sPath).Close();
            }

            try
            {
                // Apenda o texto no arquivo 
                using (StreamWriter sw = new StreamWriter(sPath, true))
                {
                    sw.WriteLine(sConteudoArquivo, true, Encoding.ASCII);
                }
            }
            catch
            {
                // Espera 1 segundo para tentar novamente
                Thread.Sleep(1 * 1000);
                try
                {
                    // Apenda o texto no arquivo 
                    using (StreamWriter sw = new StreamWriter(sPath, true))
                    {
                        sw.WriteLine(sConteudoArquivo, true, Encoding.ASCII);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Upper-cases the filter and searches the user store, then the machine store when the
        /// first search returns null.
        /// </summary>
        public X509Certificate2 FindClientCertificate(string strFiltro, bool blnValido)
        {
            try
            {
                return Find(strFiltro.ToUpper(), StoreLocation.CurrentUser) ?? Find(strFiltro.ToUpper(), StoreLocation.LocalMachine);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// FindBySubjectName matches the filter as a substring of the subject name, and the Where
        /// clause also requires it inside the upper-cased full Subject. Returns the first such
        /// certificate, or null.
        /// </summary>
        private static X509Certificate2 Find(string filtro, StoreLocation location)
        {
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.OpenExistingOnly);

            var retorno =
                store.Certificates
                    .Find(X509FindType.FindBySubjectName, filtro, false)
                    .OfType<X509Certificate2>()
                    .Where(certificado => certificado.Subject.ToUpper().Contains(filtro))
                    .FirstOrDefault();

            store.Close();
            return retorno;
        }

        /// <summary>
        /// Exports the DER bytes as PEM: Base64 wrapped at 76 characters between BEGIN and END
        /// CERTIFICATE lines, each line ended by Environment.NewLine.
        /// </summary>
        public static string ExportCertToBase64(X509Certificate2 cert)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("-----BEGIN CERTIFICATE-----");
            builder.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            builder.AppendLine("-----END CERTIFICATE-----");
            return builder.ToString();
        }

        /// <summary>
        /// Takes the text between the first BEGIN marker and the following END marker.
        /// Convert.FromBase64String skips whitespace, so the line breaks from ExportCertToBase64
        /// are accepted. Without an END marker the computed length is negative and Substring
        /// throws.
        /// </summary>
        public static X509Certificate2 RetornarCertificadoDigitalConvertidoDeBase64(string certificadoDigitalBase64, bool ModoAutomatico = true)
        {
            string tokenInicial = $"-----BEGIN CERTIFICATE-----";
            string tokenFinal = $"-----END CERTIFICATE-----";

            int indiceInicial = certificadoDigitalBase64.IndexOf(tokenInicial) + tokenInicial.Length;
            int indiceFinal = certificadoDigitalBase64.IndexOf(tokenFinal, indiceInicial);

            return new X509Certificate2(Convert.FromBase64String(
                certificadoDigitalBase64.Substring(indiceInicial, indiceFinal - indiceInicial)));
        }
        private static byte[] GetPem(string type, byte[] data)
        {
            String pem = Encoding.UTF8.GetString(data);
            String header = String.Format($"-----BEGIN CERTIFICATE-----", type);
            String footer = String.Format($"-----END CERTIFICATE-----", type);

            int start = pem.IndexOf(header) + header.Length;
            int end = pem.IndexOf(footer, start);
            return Convert.FromBase64String(pem.Substring(start, (end - start)));
        }

        /// <summary>
        /// Instance form of RetornarCertificadoDigitalConvertidoDeBase64, with the same marker
        /// parsing.
        /// </summary>
        public X509Certificate2 RetornarCertificadoDigitalFromBase64(string certificadoDigital)
        {
            string tokenInicial = $"-----BEGIN CERTIFICATE-----";
            string tokenFinal = $"-----END CERTIFICATE-----";

            int indiceInicial = certificadoDigital.IndexOf(tokenInicial) + tokenInicial.Length;
            int indiceFinal = certificadoDigital.IndexOf(tokenFinal, indiceInicial);

            return new X509Certificate2(Convert.FromBase64String(
                certificadoDigital.Substring(indiceInicial, indiceFinal - indiceInicial)));
        }


        /// <summary>
        /// Requires exactly one element whose qualified name is Signature; zero, or two or more,
        /// throw CryptographicException. The signature is checked against the given RSA key only,
        /// not against any certificate in KeyInfo, and a mismatch returns false.
        /// </summary>
        public static bool VerifyXml(XmlDocument Doc, RSA Key)
        {
            // Verifica se os parâmetros são válidos
            if (Doc == null)
            {
                throw new ArgumentException("Doc");
            }

            if (Key == null)
            {
                throw new ArgumentException("Key");
            }

            SignedXml signedXml = new SignedXml(Doc);

            XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");
            // Verifica se tem uma assinatura
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            // Verifica se tem mais de uma assinatura
            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More that one signature was found for the document.");
            }

            // Carrega no elemento assinado
            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Checa o elemento assinado com a chave RSA
            return signedXml.CheckSignature(Key);
        }
    }
}
