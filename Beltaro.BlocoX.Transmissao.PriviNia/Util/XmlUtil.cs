/*
 * Loads a web service reply into an XmlDocument and tests or reads elements by tag name, taking
 * values from the first matching element.
 */
using System;
using System.Xml;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public class XmlUtil
    {
        public static bool ExisteTagInformada(XmlDocument xmlResponse, string tagName)
        {
            return xmlResponse.GetElementsByTagName(tagName).Count > 0;
        }

        public static bool ExisteConteudoNaTagInformada(XmlDocument xmlResponse, string tagName)
        {
            // The null-conditional makes a missing tag return false instead of throwing.
            return !string.IsNullOrEmpty(xmlResponse.GetElementsByTagName(tagName)[0]?.InnerText);
        }

        public static string RetornaValorDaTagInformada(XmlDocument xmlResponse, string tagName)
        {
            // Throws when the tag is absent, so ExisteTagInformada should be checked first;
            // surrounding whitespace is trimmed.
            return xmlResponse.GetElementsByTagName(tagName)[0].InnerText.Trim();
        }

        public static XmlDocument LoadXmlResponse(string response)
        {
            var retornoSefaz = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities referenced by
            // the reply.
            retornoSefaz.XmlResolver = null;
            // Blank replies are rejected before parsing; parse errors are rethrown with the same
            // message and the original as inner exception.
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
                throw new Exception(ex.Message, ex);
            }            
            return retornoSefaz;
        }
    }
}
