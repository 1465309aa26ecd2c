/*
 * Drives the Bloco X file exchange with the SEFAZ web service through the IBlocoX object taken
 * from the configuration: consulting a receipt, signing and sending the file (optionally
 * validating it first), and validating it on its own in homologation. Each public operation first
 * calls ConfigurarEnderecoWebservice with its action, which checks the matching URL and hands the
 * endpoint to the IBlocoX object before that object makes the call. Replies are parsed back into
 * that object through TratarRetornoResposta, so results are read from its properties rather than
 * returned.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Beltaro.BlocoX.Transmissao.PriviNia.Util;
using Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX;

namespace Beltaro.BlocoX.Transmissao.PriviNia
{
    public class ServicoBlocoX
    {
        /// <summary>
        /// Shared state for every operation: the methods here write and read its certificate,
        /// signed XML, message and status in turn.
        /// </summary>
        private readonly IBlocoX _arquivoBlocoX;
        private string _enderecoWebservice;
        /// <summary>
        /// Starts as the DTO's environment, then is overwritten from the IBlocoX object on each
        /// ConfigurarEnderecoWebservice call, so ValidarArquivo's check uses the DTO value until
        /// some operation has configured the endpoint.
        /// </summary>
        private TipoAmbienteBlocoX _tipoAmbiente;
        private RecepcaoSoap _recepcaoArquivoBlocoX;
        private ParametrosServicoBlocoXdto _parametrosDto;
        public X509Certificate2 Certificado { get; set; }

        /// <summary>
        /// Only stores references; no URL is checked here, so a missing URL surfaces as
        /// NullParameterBlocoXException when an operation first runs.
        /// </summary>
        public ServicoBlocoX(ParametrosConfigBlocoX parametrosConfigBlocoX,
            ParametrosServicoBlocoXdto objParamSvrBXdto)
        {
            _arquivoBlocoX = parametrosConfigBlocoX.BlocoX;
            _parametrosDto = objParamSvrBXdto;
            _tipoAmbiente = objParamSvrBXdto.TipoAmbiente;
        }

        /// <summary>
        /// Uses the send URL for Enviar and the consult URL for Consultar and Validar, throwing
        /// NullParameterBlocoXException when it is null or empty, then builds a SOAP client over a
        /// basic HTTP binding at that address.
        /// </summary>
        private void ConfigurarEnderecoWebservice(TipoAcaoComunicaoSefazBlocoX tipoAcaoComunicaoSefazBlocoX)
        {
            switch (tipoAcaoComunicaoSefazBlocoX)
            {
                case TipoAcaoComunicaoSefazBlocoX.Enviar:
                    if (string.IsNullOrEmpty(_parametrosDto.UrlEnvio))
                    {
                        throw new NullParameterBlocoXException("UrlEnvio",
                            "Parâmetro não pode ser null ou vazio.");
                    }
                    _enderecoWebservice = _parametrosDto.UrlEnvio;
                    break;
                case TipoAcaoComunicaoSefazBlocoX.Consultar:
                    if (string.IsNullOrEmpty(_parametrosDto.UrlConsulta))
                    {
                        throw new NullParameterBlocoXException("UrlConsulta",
                            "Parâmetro não pode ser null ou vazio.");
                    }
                    _enderecoWebservice = _parametrosDto.UrlConsulta;

                    break;
                case TipoAcaoComunicaoSefazBlocoX.Validar:
                    if (string.IsNullOrEmpty(_parametrosDto.UrlConsulta))
                    {
                        throw new NullParameterBlocoXException("ReciboUrlConsulta",
                            "Parâmetro não pode ser null ou vazio.");
                    }
                    _enderecoWebservice = _parametrosDto.UrlConsulta;

                    break;
            }

            if (tipoAcaoComunicaoSefazBlocoX != TipoAcaoComunicaoSefazBlocoX.Enviar && string.IsNullOrEmpty(_parametrosDto.UrlConsulta))
            {
                throw new NullParameterBlocoXException("ReciboUrlConsulta",
                    "Parâmetro não pode ser null ou vazio.");
            }
            if (string.IsNullOrEmpty(_enderecoWebservice))
            {
                throw new NullAddressException("Endereço de Webservice em branco.");
            }
            _tipoAmbiente = _arquivoBlocoX.TipoAmbiente;
            var basicHttpBindingRecepcao = new BasicHttpBinding();
            var enderecoWebservice = new EndpointAddress(_enderecoWebservice);
            // The IBlocoX object makes the web service calls, so it must receive the address
            // before its ConsultarArquivo, ValidarArquivo or EnviarArquivo is called.
            _arquivoBlocoX.AtualizarEnderecoWebService(enderecoWebservice);
            _recepcaoArquivoBlocoX =
                new RecepcaoSoapClient(basicHttpBindingRecepcao, enderecoWebservice);
        }

        /// <summary>
        /// A blank receipt is rejected before the try, so that exception reaches the caller
        /// unwrapped; errors inside are wrapped in ArgumentException with the inner message
        /// appended right after the fixed text.
        /// </summary>
        public void ConsultarArquivo(string recibo)
        {
            if (string.IsNullOrEmpty(recibo))
            {
                throw new NullParameterBlocoXException("Recibo",
                    "Parâmetro não pode ser null ou vazio.");
            }
            try
            {
                ConfigurarEnderecoWebservice(TipoAcaoComunicaoSefazBlocoX.Consultar);

                var response = _arquivoBlocoX.ConsultarArquivo(recibo);
                TratarRetornoResposta(response);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Falha ao Consultar Arquivo do Bloco X na SEFAZ." + ex.Message, ex);
            }
        }

        private string MudaResposta(String RespOriginal,
                                     String NovaResposta,
                                     Boolean TrocarRecibo)
        {
            string RetStr = RespOriginal;
            if (NovaResposta.Length > 0)
            {
                string RespMaiuscula = RespOriginal.ToUpper();

                int PosIniRecibo, PosFimRecibo;
                string ReciboOriginal = "";

                PosIniRecibo = RespMaiuscula.IndexOf("<RECIBO>");
                PosFimRecibo = RespMaiuscula.IndexOf("</RECIBO>");
                if ((PosIniRecibo >= 0) && (PosFimRecibo >= 0))
                {
                    string SubS = "<Recibo>" +
                                  "aabbccdd-eeff-0011-2233-445566778899" +
                                  "</Recibo>";
                    ReciboOriginal = RetStr.Substring(PosIniRecibo, PosFimRecibo + 9 - PosIniRecibo);
                    if (!TrocarRecibo)
                    {
                        SubS = ReciboOriginal;
                    }
                    RetStr = NovaResposta.Replace("<Recibo></Recibo>", SubS);
                }
                else
                {
                    RetStr = NovaResposta;
                }
            }

            return (RetStr);
        }

        /// <summary>
        /// Does nothing when the IBlocoX object says the file is not to be transmitted. The steps
        /// run in order: endpoint, certificate, signature, optional validation, disk copy, zip,
        /// send; the signed XML placed in XmlEnvio is what gets saved.
        /// </summary>
        public void TransmitirArquivo(Boolean ValidarAntesTransmitir = false)
        {
            if (!_arquivoBlocoX.TransmiteArquivo)
            {
                return;
            }
            try
            {
                ConfigurarEnderecoWebservice(TipoAcaoComunicaoSefazBlocoX.Enviar);

                // Checked after the endpoint is set, so a missing URL is reported before a missing
                // certificate.
                if (Certificado == null)
                {
                    throw new ArgumentException(
                        "O certificado digital não foi encontrado no banco de dados.");
                }
                _arquivoBlocoX.Certificado = Certificado;
                _arquivoBlocoX.XmlEnvio = _arquivoBlocoX.AssinarXml();

                if (ValidarAntesTransmitir)
                {
                    var response_v = _arquivoBlocoX.ValidarArquivo();
                    // Only a message lacking SUCESSO in any letter case is parsed as a validation
                    // reply; if Status then reads Erro, the file is neither saved, zipped nor sent
                    // and the method returns normally, so callers must read Status.
                    if (!_arquivoBlocoX.Mensagem.ToUpper().Contains("SUCESSO"))
                    {
                        TratarRetornoResposta(response_v, true);
                    }
                    if (_arquivoBlocoX.Status == StatusRetornoBlocoX.Erro)
                    {
                        return;
                    }
                }

                _arquivoBlocoX.GravarArquivoNoDisco(_arquivoBlocoX.XmlEnvio);

                var arquivoZipado = _arquivoBlocoX.ZiparXml();

                // The zipped bytes go out with the CNPJ from the parameters DTO, and the reply is
                // parsed into the IBlocoX object's properties.
                var response = _arquivoBlocoX.EnviarArquivo(_parametrosDto.Cnpj, arquivoZipado);
                TratarRetornoResposta(response);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Falha ao Transmitir Arquivo do Bloco X. "
                                            + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs only in the homologation environment and returns silently otherwise; the raw
        /// validation reply is stored in Mensagem without being parsed.
        /// </summary>
        public void ValidarArquivo()
        {
            try
            {
                if (_tipoAmbiente != TipoAmbienteBlocoX.Homologacao)
                {
                    return;
                }
                ConfigurarEnderecoWebservice(TipoAcaoComunicaoSefazBlocoX.Validar);
                _arquivoBlocoX.Mensagem = _arquivoBlocoX.ValidarArquivo();
            }
            catch (Exception ex)
            {
                throw new ValidateException("Falha ao Validar Arquivo do Bloco X na SEFAZ.", ex);
            }
        }

        /// <summary>
        /// The flag tells ConvertResponseToProperty whether the reply came from validation rather
        /// than sending or consulting.
        /// </summary>
        private void TratarRetornoResposta(string response, Boolean respostaValidacao = false)
        {
            _arquivoBlocoX.ConvertResponseToProperty(response, respostaValidacao);
        }
    }
}
