/*
 * Models one stock-information file for the Bloco X SOAP service. It holds the outgoing XML and
 * its reference date, signs through CertificadoDigital.AssinarXml with Certificado, compresses
 * through Auxiliar, and sends or queries through RecepcaoArquivoBlocoX. ConvertResponseToProperty
 * parses replies into Mensagem, CodMensagem, Status, SituacaoProcessamentoDescricao and Recibo.
 * AtualizarEnderecoWebService must run before EnviarArquivo or ConsultarArquivo, because they use
 * the client it creates.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using Beltaro.BlocoX.Transmissao.PriviNia.Util;
using Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;

namespace Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX
{
    public class Estoque : IBlocoX
    {
        #region Campos
        private DateTime _dataInicial;
        private DateTime _dataFinal;
        #endregion

        #region Propriedades

        public DateTime DataReferencia { get; set; }
        public TipoAmbienteBlocoX TipoAmbiente { get; set; }
        public StatusRetornoBlocoX Status { get; set; }
        public RecepcaoSoap RecepcaoArquivoBlocoX { get; set; }
        public string XmlRecibo { get; set; }
        public string XmlEnvio { get; set; }
        public string CertificadoDigitalArquivo { get; set; }
        public string Mensagem { get; set; }
        public string CodMensagem { get; set; }
        public bool TransmiteArquivo { get; }
        public string Recibo { get; set; }
        public string SituacaoProcessamentoDescricao { get; set; }
        public string CertificadoDigitalEmBase64 { get; set; }
        #endregion

        #region PropriedadesPrivadas
        /// <summary>
        /// Parsed reply set by ConvertResponseToProperty; the three tag helpers read from it.
        /// </summary>
        private XmlDocument XmlResponse { get; set; }
        #endregion

        #region PropriedadesCalculadas

        /// <summary>
        /// First day of DataReferencia's month at midnight; for example, a reference on the 17th
        /// gives day 1 of that month.
        /// </summary>
        public DateTime DataInicial
        {
            get
            {
                _dataInicial = new DateTime(DataReferencia.Year, DataReferencia.Month, 1);
                return _dataInicial;
            }
        }

        /// <summary>
        /// Last day of that same month, found with DaysInMonth: February gives 28, or 29 in a leap
        /// year.
        /// </summary>
        public DateTime DataFinal
        {
            get
            {
                _dataFinal = new DateTime(DataInicial.Year, DataInicial.Month, DateTime.DaysInMonth(DataInicial.Year, DataInicial.Month));
                return _dataFinal;
            }
        }

        public X509Certificate2 Certificado { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Status starts as Desconhecido and the text fields as empty; CodMensagem stays null until
        /// a reply is parsed.
        /// </summary>
        public Estoque(string xml, DateTime dataGeracao, bool transmiteArquivo = true)
        {
            XmlEnvio = xml;
            DataReferencia = dataGeracao;
            TransmiteArquivo = transmiteArquivo;

            Status = StatusRetornoBlocoX.Desconhecido;
            CertificadoDigitalArquivo = "";
            XmlRecibo = "";
            Mensagem = "";
            Recibo = "";
            SituacaoProcessamentoDescricao = "";
        }

        #endregion

        #region Funções
        /// <summary>
        /// Writes to the temp folder as ArquivoInformacoesEstoque plus today's date as ddMMyyyy,
        /// after removing the same day's earlier file. Only the write is wrapped in SaveException;
        /// a failing delete propagates as it is.
        /// </summary>
        public void GravarArquivoNoDisco(string arquivo)
        {
            var arquivoInformacaoEstoque = Path.GetTempPath() + "ArquivoInformacoesEstoque" + DateTime.Now.ToString("ddMMyyyy") + ".xml";

            if (File.Exists(arquivoInformacaoEstoque))
            {
                File.Delete(arquivoInformacaoEstoque);
            }

            try
            {
                File.WriteAllText(arquivoInformacaoEstoque, arquivo);
            }
            catch (Exception ex)
            {
                throw new SaveException("Falha ao salvar o conteudo do xml em disco.", ex);
            }
        }

        public void AtualizarEnderecoWebService(EndpointAddress enderecoWebService)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            // Each call builds a fresh client with a default BasicHttpBinding for the given
            // address, replacing any earlier one.
            RecepcaoArquivoBlocoX = new RecepcaoSoapClient(binding, enderecoWebService);
        }

        public byte[] ZiparXml()
        {
            return Auxiliar.CompactarArquivo(RetornarNomeArquivo());
        }

        /// <summary>
        /// The ddMMyyyy date suffix is added only when TransmiteArquivo is true; otherwise the name
        /// is ArquivoInformacoesEstoque.xml with no date.
        /// </summary>
        private string RetornarNomeArquivo()
        {
            return "ArquivoInformacoesEstoque" + (TransmiteArquivo ? DateTime.Now.Date.ToString("ddMMyyyy") : string.Empty) + ".xml";
        }

        public string AssinarXml()
        {
            return CertificadoDigital.AssinarXml(XmlEnvio, Certificado);
        }

        public string ValidarArquivo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Wraps the compressed bytes in the SOAP request and returns the service's reply string,
        /// which ConvertResponseToProperty parses.
        /// </summary>
        public string EnviarArquivo(string cnpjEmpresa, byte[] xmlZipado)
        {
            var request = new EnviarRequest(new EnviarRequestBody(xmlZipado));

            return RecepcaoArquivoBlocoX.Enviar(request).Body.EnviarResult;
        }

        public string ConsultarArquivo(string recibo)
        {
            var request = new ConsultarRequest(new ConsultarRequestBody(recibo));

            return RecepcaoArquivoBlocoX.Consultar(request).Body.ConsultarResult;
        }

        /// <summary>
        /// Clears every result property first, so no value from an earlier reply survives. Any
        /// exception inside the try, whether from loading or from a non-numeric status, lands in
        /// the catch.
        /// </summary>
        public void ConvertResponseToProperty(string response, bool respostaValidacao = false)
        {
            Mensagem = "";
            CodMensagem = "";
            Recibo = "";
            XmlRecibo = "";
            Status = StatusRetornoBlocoX.Desconhecido;
            SituacaoProcessamentoDescricao = "";
            try
            {
                XmlResponse = XmlUtil.LoadXmlResponse(response);
                if (ExisteTagInformada("Mensagem") && ExisteConteudoNaTagInformada("Mensagem"))
                {
                    Mensagem = RetornaValorDaTagInformada("Mensagem");
                    if (!string.IsNullOrEmpty(Mensagem))
                    {
                        var mensagem = Mensagem.ToUpper();
                        // Error code extraction: for "Erro 1234: ..." the colon is at index 9, and
                        // Substring(4, 5) gives " 1234", trimmed to "1234". The code is kept only
                        // if the colon falls before index 15 and the text parses as Int64.
                        if (mensagem.IndexOf("ERRO") == 0)
                        {
                            var localizadorDelimitador = mensagem.IndexOf(":");
                            if (localizadorDelimitador >= 0 && localizadorDelimitador < 15)
                            {
                                var valor = mensagem.Substring(4, localizadorDelimitador - 4);
                                valor = valor.TrimStart(' ');
                                valor = valor.TrimEnd(' ');

                                try
                                {
                                    Convert.ToInt64(valor);
                                    CodMensagem = valor;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                // The numeric code is cast straight to the enum, so a code with no named member
                // still becomes a Status value.
                if (ExisteTagInformada("SituacaoProcessamentoCodigo") && ExisteConteudoNaTagInformada("SituacaoProcessamentoCodigo"))
                    Status = (StatusRetornoBlocoX)Convert.ToInt32(RetornaValorDaTagInformada("SituacaoProcessamentoCodigo"));

                if (ExisteTagInformada("SituacaoProcessamentoDescricao") && ExisteConteudoNaTagInformada("SituacaoProcessamentoDescricao"))
                    SituacaoProcessamentoDescricao = RetornaValorDaTagInformada("SituacaoProcessamentoDescricao");
                else
                    SituacaoProcessamentoDescricao = "";

                // Recibo and the full reply are stored only for Aguardando or Sucesso.
                if ((Status == StatusRetornoBlocoX.Aguardando) || (Status == StatusRetornoBlocoX.Sucesso))
                {
                    if (ExisteTagInformada("Recibo") && ExisteConteudoNaTagInformada("Recibo"))
                    {
                        Recibo = RetornaValorDaTagInformada("Recibo");
                        XmlRecibo = response;
                    }
                }
            }
            catch (Exception ex)
            {
                // On a parse failure the raw reply becomes Mensagem. For validation replies, text
                // containing INVAL or INVÁL means Erro, and that check comes before SUCESSO.
                // Anything else sets ErroAplicacao and throws with the reply in the message.
                Mensagem = response;
                if ((response.ToUpper().Contains("INVAL") || response.ToUpper().Contains("INVÁL")) && respostaValidacao)
                {
                    Status = StatusRetornoBlocoX.Erro;
                }
                else if (response.ToUpper().Contains("SUCESSO") && respostaValidacao)
                {
                    Status = StatusRetornoBlocoX.Sucesso;
                }
                else
                {
                    string textoErro = "Falha ao interpretar resposta da SEFAZ. Resposta=[" + response + "] Erro: " + ex.Message;
                    Status = StatusRetornoBlocoX.ErroAplicacao;
                    throw new Exception(textoErro, ex);
                }
            }
        }

        /// <summary>
        /// Tag lookups match the name anywhere in the reply and use only the first occurrence.
        /// </summary>
        private bool ExisteTagInformada(string tagName)
        {
            return XmlResponse.GetElementsByTagName(tagName).Count > 0;
        }
        /// <summary>
        /// Indexes [0] without a check, so it is always called after ExisteTagInformada.
        /// </summary>
        private bool ExisteConteudoNaTagInformada(string tagName)
        {
            return !string.IsNullOrEmpty(XmlResponse.GetElementsByTagName(tagName)[0].InnerText);
        }
        /// <summary>
        /// Returns the first occurrence's text with surrounding whitespace trimmed.
        /// </summary>
        private string RetornaValorDaTagInformada(string tagName)
        {
            return XmlResponse.GetElementsByTagName(tagName)[0].InnerText.Trim();
        }
        #endregion

    }
}
