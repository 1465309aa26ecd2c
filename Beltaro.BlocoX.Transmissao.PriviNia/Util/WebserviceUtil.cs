/*
 * Points a SOAP client, built from the endpoint configuration by the default constructor, at a
 * fixed homologation address.
 */
using System;
using System.ServiceModel;
using Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public class WebserviceUtil
    {
        private readonly RecepcaoSoapClient _recepcaoArquivoBlocoX = new RecepcaoSoapClient();
        /// <summary>
        /// Static, so the address is shared by all instances and rewritten on each
        /// ConfigurarEnderecoWebservice call.
        /// </summary>
        private static string _enderecoWebservice;

        public void ConfigurarEnderecoWebservice()
        {
            _enderecoWebservice =
                "http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx";

            if (string.IsNullOrEmpty(_enderecoWebservice))
            {
                throw new ArgumentNullException("Endereço de Webservice em branco.");
            }

            var enderecoWebservice = new EndpointAddress(_enderecoWebservice);
            _recepcaoArquivoBlocoX.Endpoint.Address = enderecoWebservice;
        }
    }
}
