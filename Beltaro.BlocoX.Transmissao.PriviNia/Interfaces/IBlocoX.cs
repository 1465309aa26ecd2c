/*
 * Defines the contract a Bloco X file type implements so it can be signed, packed, sent to and
 * queried from the SEFAZ reception web service, and so the service's replies can be turned into
 * status properties. Callers set the endpoint with AtualizarEnderecoWebService before sending or
 * querying. They then pass each reply to ConvertResponseToProperty, which fills Status, Mensagem,
 * Recibo and related properties. The file also declares an internal certificate lookup contract
 * and the status codes that replies map to.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX;
using System;
using System.ComponentModel;
using System.ServiceModel;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Interfaces
{
    public interface IBlocoX
    {
        void AtualizarEnderecoWebService(EndpointAddress enderecoWebService);

        TipoAmbienteBlocoX TipoAmbiente { get; set; }
        StatusRetornoBlocoX Status { get; set; }
        string SituacaoProcessamentoDescricao { get; set; }
        RecepcaoSoap RecepcaoArquivoBlocoX { get; set; }

        string XmlRecibo { get; set; }
        string XmlEnvio { get; set; }
        string Mensagem { get; set; }
        string CodMensagem { get; set; }
        string Recibo { get; set; }
        string CertificadoDigitalArquivo { get; set; }
        DateTime DataReferencia { get; set; }
        bool TransmiteArquivo { get; }

        void GravarArquivoNoDisco(string arquivo);
        byte[] ZiparXml();
        string AssinarXml();
        string ValidarArquivo();
        string EnviarArquivo(string cnpjEmpresa, byte[] xmlZipado);
        string ConsultarArquivo(string recibo);
        void ConvertResponseToProperty(string response, bool respostaValidacao = false);

        System.Security.Cryptography.X509Certificates.X509Certificate2 Certificado { get; set; }
    }

    internal interface ICertificadoDigital
    {
        string ObterCertificados(string strFiltro, bool blnValido);
    }

    /// <summary>
    /// ConvertResponseToProperty casts the SituacaoProcessamentoCodigo tag straight to this enum,
    /// so these numbers must match the codes the service returns. A code with no member here still
    /// converts, to an unnamed value.
    /// </summary>
    public enum StatusRetornoBlocoX
    {
        /// <summary>
        /// Aguardando Processamento
        /// </summary>
        [Description("Aguardando")]
        Aguardando = 0,

        /// <summary>
        /// Processado com Sucesso
        /// </summary>
        [Description("Sucesso")]
        Sucesso = 1,

        /// <summary>
        /// Processado com Erro
        /// </summary>
        [Description("Erro")]
        Erro = 2,

        /// <summary>
        /// Situação Desconhecida / Desatualizada
        /// </summary>
        [Description("Desconhecido")]
        Desconhecido = -1,

        /// <summary>
        /// Erro de Aplicação, relacionado a uma situação específica do Sistema
        /// </summary>
        [Description("Erro Aplicação")]
        ErroAplicacao = 99,

        /// <summary>
        /// Falha na comunicação com a SEFAZ
        /// </summary>
        [Description("Erro Retorno SEFAZ")]
        RetornoSefazErro = -3
    }
}
