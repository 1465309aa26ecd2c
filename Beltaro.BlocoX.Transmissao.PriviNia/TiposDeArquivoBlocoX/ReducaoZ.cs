/*
 * Handles one ReducaoZ XML file for Bloco X. It hands XmlEnvio and Certificado to
 * CertificadoDigital.AssinarXml, writes text to a dated temp file, passes a file name to
 * Auxiliar.CompactarArquivo, sends or queries through a SOAP client, and parses the reply.
 * AtualizarEnderecoWebService must run before EnviarArquivo or ConsultarArquivo, because both call
 * the client it creates. ConvertResponseToProperty loads the reply into XmlResponse for the
 * private tag helpers and sets the status properties.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using Beltaro.BlocoX.Transmissao.PriviNia.Util;
using Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX;
using System;
using System.IO;
using System.ServiceModel;
using System.Xml;

namespace Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX
{
    public class ReducaoZ : IBlocoX
    {
        #region Atributos
        private CertificadoDigital certificadoDigital;
        /// <summary>
        /// Set only by ConvertResponseToProperty. The tag helpers read it and throw if no reply has
        /// been loaded yet.
        /// </summary>
        private XmlDocument XmlResponse { get; set; }

        public DateTime DataReferencia { get; set; }
        public string XmlEnvio { get; set; }
        public string CertificadoDigitalArquivo { get; set; }
        public StatusRetornoBlocoX Status { get; set; }
        public RecepcaoSoap RecepcaoArquivoBlocoX { get; set; }

        public string XmlRecibo { get; set; }
        public string Mensagem { get; set; }
        public string CodMensagem { get; set; }
        public string Recibo { get; set; }
        public string SituacaoProcessamentoDescricao { get; set; }
        public bool TransmiteArquivo { get; }
        #endregion

        /// <summary>
        /// Starts with Status Desconhecido and blank texts, while CodMensagem stays null until a
        /// reply is parsed. TransmiteArquivo defaults to true, which keeps the date in the file
        /// name used by ZiparXml.
        /// </summary>
        public ReducaoZ(string xml, DateTime dataGeracao, bool transmiteArquivo = true)
        {
            DataReferencia = dataGeracao;
            XmlEnvio = xml;
            TransmiteArquivo = transmiteArquivo;

            Status = StatusRetornoBlocoX.Desconhecido;
            CertificadoDigitalArquivo = "";
            XmlRecibo = "";
            Mensagem = "";
            Recibo = "";
            SituacaoProcessamentoDescricao = "";

            certificadoDigital = new CertificadoDigital();
        }

        public TipoAmbienteBlocoX TipoAmbiente { get; set; }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificado { get; set; }
        public string AssinarXml() => CertificadoDigital.AssinarXml(XmlEnvio, Certificado);

        public string ValidarArquivo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns the service's raw result text without parsing it. Throws if
        /// AtualizarEnderecoWebService has not yet created the client.
        /// </summary>
        public string EnviarArquivo(string cnpjEmpresa, byte[] xmlZipado)
        {
            var request = new EnviarRequest(new EnviarRequestBody(xmlZipado));
            return RecepcaoArquivoBlocoX.Enviar(request).Body.EnviarResult;
        }

        public string ConsultarArquivo(string recibo)
        {
            var reciboRequest = new ConsultarRequest(new ConsultarRequestBody(recibo));
            return RecepcaoArquivoBlocoX.Consultar(reciboRequest).Body.ConsultarResult;
        }

        /// <summary>
        /// Builds a new client with a default BasicHttpBinding on each call, so later sends and
        /// queries use the new address.
        /// </summary>
        public void AtualizarEnderecoWebService(EndpointAddress enderecoWebService)
        {
            BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
            this.RecepcaoArquivoBlocoX = new RecepcaoSoapClient(basicHttpBinding, enderecoWebService);
        }

        /// <summary>
        /// If parsing fails and respostaValidacao is true, the reply can still be judged by its
        /// plain text; otherwise the method sets ErroAplicacao and throws. When a tag is absent,
        /// its property keeps the blank value set at the start.
        /// </summary>
        public void ConvertResponseToProperty(string response, bool respostaValidacao = false)
        {
            #region Inicializando Propriedades
            // Cleared first so values from an earlier reply never carry over into this one.
            this.Mensagem = "";
            this.CodMensagem = "";
            this.Recibo = "";
            this.XmlRecibo = "";
            this.Status = StatusRetornoBlocoX.Desconhecido;
            this.SituacaoProcessamentoDescricao = "";
            #endregion

            try
            {
                this.XmlResponse = XmlUtil.LoadXmlResponse(response);

                #region ...capturando valores...

                if (this.ExisteTagInformada("Mensagem") && this.ExisteConteudoNaTagInformada("Mensagem"))
                {
                    this.Mensagem = this.RetornaValorDaTagInformada("Mensagem");

                    if (!string.IsNullOrEmpty(this.Mensagem))
                    {
                        string MensAux = this.Mensagem.ToUpper();
                        // A code is taken only from messages that start with ERRO, in any case,
                        // and have a colon before position 15. Example: 'Erro 1234: falha' has its
                        // colon at 9, so Substring(4, 5) gives ' 1234', which trims to '1234'. It
                        // parses, so CodMensagem becomes '1234'. Non-numeric text is dropped by
                        // the empty catch.
                        if (MensAux.IndexOf("ERRO") == 0)
                        {
                            int Pos = MensAux.IndexOf(":");
                            if (Pos >= 0 && Pos < 15)
                            {
                                string CodMens = MensAux.Substring(4, Pos - 4);
                                CodMens = CodMens.TrimStart(' ');
                                CodMens = CodMens.TrimEnd(' ');
                                try
                                {
                                    Convert.ToInt64(CodMens);
                                    this.CodMensagem = CodMens;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                if (this.ExisteTagInformada("SituacaoProcessamentoCodigo") && this.ExisteConteudoNaTagInformada("SituacaoProcessamentoCodigo"))
                {
                    // A non-numeric code throws here and sends the reply to the catch below.
                    this.Status = (StatusRetornoBlocoX)Convert.ToInt32(this.RetornaValorDaTagInformada("SituacaoProcessamentoCodigo"));
                }
                if (this.ExisteTagInformada("SituacaoProcessamentoDescricao") && this.ExisteConteudoNaTagInformada("SituacaoProcessamentoDescricao"))
                {
                    this.SituacaoProcessamentoDescricao = this.RetornaValorDaTagInformada("SituacaoProcessamentoDescricao");
                }
                else
                {
                    this.SituacaoProcessamentoDescricao = "";
                }
                // The receipt and the full reply are kept only for Aguardando or Sucesso, so an
                // error reply leaves both empty.
                if (this.Status == StatusRetornoBlocoX.Aguardando || this.Status == StatusRetornoBlocoX.Sucesso)
                {
                    if (this.ExisteTagInformada("Recibo") && this.ExisteConteudoNaTagInformada("Recibo"))
                    {
                        this.Recibo = this.RetornaValorDaTagInformada("Recibo");
                        this.XmlRecibo = response;
                    }
                }
                #endregion
            }
            catch (Exception exc) //tratamento para retorno diferente ao esperado
            {
                this.Mensagem = response;

                // INVAL and INVÁL are checked before SUCESSO, so a text holding both counts as
                // Erro. Both text checks apply only to validation replies.
                if ((response.ToUpper().Contains("INVAL") || response.ToUpper().Contains("INVÁL")) && respostaValidacao)
                {
                    this.Status = StatusRetornoBlocoX.Erro;
                }
                else if (response.ToUpper().Contains("SUCESSO") && respostaValidacao)
                {
                    this.Status = StatusRetornoBlocoX.Sucesso;
                }
                else
                {
                    // Any other failure sets ErroAplicacao and rethrows with the raw reply in the
                    // message and the original exception as inner.
                    string strMsg = "Falha ao interpretar resposta da SEFAZ. Resposta=[" + response + "] Erro: " + exc.Message;
                    this.Status = StatusRetornoBlocoX.ErroAplicacao;
                    throw new Exception(strMsg, exc);
                }
            }
        }

        /// <summary>
        /// Builds the name from the temp folder and the current day as ddMMyyyy, and deletes any
        /// existing file first. Only the write is wrapped in SaveException, so a failed delete
        /// escapes as is.
        /// </summary>
        public void GravarArquivoNoDisco(string arquivo)
        {
            string path = Path.GetTempPath() + $"ArquivoInformacoesReduzaoZ{DateTime.Now:ddMMyyyy}.xml";
            if (File.Exists(path)) File.Delete(path);

            try
            {
                File.WriteAllText(path, arquivo);
            }
            catch (Exception exp)
            {
                throw new SaveException("Falha ao salvar o conteudo do xml em disco.", exp);
            }
        }

        public byte[] ZiparXml()
        {
            return Auxiliar.CompactarArquivo(RetornarNomeArquivo());
        }

        /// <summary>
        /// Matches the GravarArquivoNoDisco name only when TransmiteArquivo is true; otherwise the
        /// date part is empty. ZiparXml passes just this name, without the temp folder path.
        /// </summary>
        private string RetornarNomeArquivo()
        {
            return $"ArquivoInformacoesReduzaoZ{(TransmiteArquivo ? DateTime.Now.Date.ToString("ddMMyyyy") : string.Empty)}.xml";
        }

        #region Métodos utilizados no método ConvertResponseToProperty
        /// <summary>
        /// ExisteConteudoNaTagInformada and RetornaValorDaTagInformada read only the first matching
        /// element and index it without a check, so each must follow ExisteTagInformada for the
        /// same tag.
        /// </summary>
        private bool ExisteTagInformada(string tagName) => this.XmlResponse.GetElementsByTagName(tagName).Count > 0;

        private bool ExisteConteudoNaTagInformada(string tagName) => !string.IsNullOrEmpty(this.XmlResponse.GetElementsByTagName(tagName)[0].InnerText);

        private string RetornaValorDaTagInformada(string tagName) => this.XmlResponse.GetElementsByTagName(tagName)[0].InnerText.Trim();

        #endregion
    }
}
