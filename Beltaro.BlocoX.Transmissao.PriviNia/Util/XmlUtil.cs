using System;
using System.Xml;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public class XmlUtil
    {
        public static bool ExisteTagInformada(XmlDocument xmlReponse, string tagName)
        {
            return xmlReponse.GetElementsByTagName(tagName).Count > 0;
        }

        public static bool ExisteConteudoNaTagInformada(XmlDocument xmlReponse, string tagName)
        {
            return !string.IsNullOrEmpty(xmlReponse.GetElementsByTagName(tagName)[0]?.InnerText);
        }

        public static string RetornaValorDaTagInformada(XmlDocument xmlReponse, string tagName)
        {
            return xmlReponse.GetElementsByTagName(tagName)[0].InnerText.Trim();
        }

        public static XmlDocument LoadXmlResponse(string response)
        {
            var retornoSefaz = new XmlDocument();
            retornoSefaz.XmlResolver = null;
            if (string.IsNullOrEmpty(response))
            {
                throw new NullParameterBlocoXException("Xml de resposta",
                                                    "Parâmetro não pode ser null ou vazio.");
            }
            try
            {
                retornoSefaz.LoadXml(response);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }            
            return retornoSefaz;
        }
    }
}
