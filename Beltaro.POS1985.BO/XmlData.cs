/*
 * Builds the XML request strings for the update service and parses its XML responses.
 * XmlGetVersaoPorCNPJ and XmlGetPacoteAtualizacao join fixed markup with the caller's values into
 * a GetVersaoPorCnpj or GetPacoteAtualizacao command. ConvertXmlToCollection flattens the children
 * of named elements into name/value pairs. ParseXML loads a response into a DataSet and returns
 * its first table. Both parsers set a null XmlResolver, so external resources referenced by the
 * XML are not fetched.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Data;
using System.Collections.Specialized;




namespace Beltaro.POS1985.BO
{
    /// <summary>
    /// Possui métodos referentes a manipulação do XML
    /// </summary>
    public static class XmlData
    {
        /// <summary>
        /// Monta XML para se realizar a requisição do número de versão da loja
        /// </summary>
        /// <param name="data">DateTime Atual</param>
        /// <returns>XML de requisição para pegar o número da versão atual</returns>
        public static string XmlGetVersaoPorCNPJ(DateTime data)
        {
            // The invariant culture keeps the year-month-day digits the same whatever culture the
            // machine uses.
            string _data = data.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            return "" +
                 "<?xml version='1.0' encoding='utf-8' ?> " +
                 "  <BeltaroFendatra> " +
                 "      <Authentication user='UPDATER_USER' password='UPDATER_PASSWORD' />  " +
                 "      <Command> " +
                 "          <Name>GetVersaoPorCnpj</Name>  " +
                 "          <Parameters> " +
                 "              <Parameter id='DATA'>" + _data + "</Parameter> " +
                 "          </Parameters>  " +
                 "  </Command>  " +
                 "  </BeltaroFendatra>";
        }


        /// <summary>
        /// Monta XML para se realizar requisição do pacote de atualização
        /// </summary>
        /// <param name="cnpj">CNPJ da loja</param>
        /// <param name="versao">Versão atual da Loja</param>
        /// <returns>XML para pegar pacote de atualização</returns>
        public static string XmlGetPacoteAtualizacao(string cnpj, string versao, string token, string idBeltaro = null)
        {
            // When no id is given, the literal text NULL is sent in the ID_BELTARO parameter.
            if (string.IsNullOrEmpty(idBeltaro))
            {
                idBeltaro = "NULL";
            }
            string[] _versao = versao.Split('.');
            string major = _versao[0];
            string minor = _versao[1];
            string build = _versao[2];
            string revision = _versao[3];

            return "<?xml version='1.0' encoding='utf-8' ?> " +
                                               " <BeltaroFendatra> " +
                                               "     <Authentication user='UPDATER_USER' password='UPDATER_PASSWORD' />  " +
                                               "     <Command> " +
                                               "         <Name>GetPacoteAtualizacao</Name>  " +
                                               "         <Parameters> " +
                                               "             <Parameter id='CNPJ'>" + cnpj + "</Parameter> " +
                                               "             <Parameter id='ID_BELTARO'>" + idBeltaro + "</Parameter> " +
                                               "             <Parameter id='VERSAO_MAIOR'>" + major + "</Parameter> " +
                                               "             <Parameter id='VERSAO_MENOR'>" + minor + "</Parameter> " +
                                               "             <Parameter id='VERSAO_BUILD'>" + build + "</Parameter> " +
                                               "             <Parameter id='REVISAO'>" + revision + "</Parameter> " +
                                               "             <Parameter id='TOKEN'>" + token + "</Parameter> " +
                                               "         </Parameters>  " +
                                               " </Command>  " +
                                               " </BeltaroFendatra>";
        }

        /// <summary>
        /// Collects each child node of every element named sNode, keyed by the node's local name.
        /// Repeated names are appended under the same key rather than replaced. Text placed
        /// directly inside such an element appears under the key "#text".
        /// </summary>
        public static NameValueCollection ConvertXmlToCollection(string sXml, string sNode)
        {
            try
            {
                //1 - Abre XML
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sXml);

                //2 - Busca Nodulos que serao convertidos
                XmlNodeList childrenList = doc.GetElementsByTagName(sNode);

                //3 - Converte em collection
                NameValueCollection parReturn = new NameValueCollection();
                // GetElementsByTagName matches at any depth, so nested elements with the same name
                // are also flattened.
                foreach (XmlElement childrenElement in childrenList)
                {
                    foreach (XmlNode node in childrenElement)
                    {
                        parReturn.Add(node.LocalName, node.InnerText);
                    }
                }
                return parReturn;

            }
            catch (Exception ex)
            {
                // Malformed XML, like any other exception here, is logged and turned into null, so
                // callers must check for null.
                LogUtil.GravarLogErro(string.Format("Ocorreu o seguinte erro ao converter o XML : {0}", ex.Message), false);
                return null;
            }
        }

        /// <summary>
        ///     parse the passed in xml string to a datatable object. 
        /// </summary>
        /// <param name="xmlString">
        ///     the xml-formatted string.
        /// </param>
        /// <returns>
        ///     the datatable of the Xml.
        /// </returns>
        public static DataTable ParseXML(string xmlString)
        {
            DataSet dsCarregaXML = new DataSet();
            Stream s = new MemoryStream(UTF8Encoding.UTF8.GetBytes(xmlString));
            XmlReaderSettings settings = new XmlReaderSettings();
            // With Ignore, a DOCTYPE declaration is skipped instead of causing an exception.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            dsCarregaXML.ReadXml(XmlReader.Create(s, settings));
            // ReadXml infers tables from the XML's structure, and only the first inferred table is
            // returned. If the XML yields no tables, this index throws.
            return dsCarregaXML.Tables[0];
        }
    }
}
