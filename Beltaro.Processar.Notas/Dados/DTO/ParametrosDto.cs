/*
 * Builds a settings object from a key/value DataTable. Each property comes from the row whose
 * Parametro column equals a fixed key, and the value is that row's second column, trimmed. FirstOr
 * supplies an empty-string fallback when no row matches. UrlEnvio is composed last from the client
 * IP and port, so it needs both of them filled first. The parameterless constructor leaves every
 * property null until Completar is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Beltaro.Processar.Notas.Dados.DTO
{
    public class ParametrosDto
    {
        public string Identificaambientenfce { get; set; }
        public string Impressoranfce { get; set; }
        public string IpMideClient { get; set; }
        public string IpMideClientContig { get; set; }
        public string IpWsNfe { get; set; }
        public string PortaIpMideClient { get; set; }
        public string PortaIpWsNfe { get; set; }
        public string VersaoLayoutJsonNfce { get; set; }
        public string VersaoLayoutXmlNfe { get; set; }
        public string UrlEnvio { get; set; }

        public ParametrosDto()
        {
        }

        public ParametrosDto(DataTable dataTable)
        {
            Completar(dataTable);
        }

        /// <summary>
        /// Needs a string column named Parametro, because Field&lt;string&gt; throws if the column
        /// is missing. The value is read by position, ItemArray[1], not by column name. A DBNull
        /// value turns into an empty string through ToString, and with duplicate keys only the
        /// first matching row counts.
        /// </summary>
        public void Completar(DataTable dt)
        {
            Identificaambientenfce = (from x in dt.AsEnumerable()
                                 where x.Field<string>("Parametro") == "IDENTIFICA_AMBIENTE_NFCE"
                                 select x.ItemArray[1]).FirstOr("").ToString().Trim();

            IpMideClient = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "IP_MIDE_CLIENT" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            Impressoranfce = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "IMPRESSORA_NFCE" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            IpMideClientContig = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "IP_MIDE_CLIENT_CONTIG" select x.ItemArray[1]).FirstOr("").ToString().Trim();


            VersaoLayoutJsonNfce = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "VERSAO_LAYOUT_JSON_NFCE" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            VersaoLayoutXmlNfe = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "VERSAO_LAYOUT_XML_NFE" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            IpWsNfe = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "IP_WS_NFE" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            PortaIpWsNfe = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "PORTA_IP_WS_NFE" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            PortaIpMideClient = (from x in dt.AsEnumerable() where x.Field<string>("Parametro") == "PORTA_IP_MIDE_CLIENT" select x.ItemArray[1]).FirstOr("").ToString().Trim();

            UrlEnvio = "http://" + IpMideClient + ":" + PortaIpMideClient;
        }
    }

    internal static class MetodoExtensaoParaIEnumerables
    {
        /// <summary>
        /// Take(1) stops the source after at most one element. Unlike FirstOrDefault, the caller
        /// chooses the fallback, and here the empty string keeps the following ToString call off
        /// null.
        /// </summary>
        public static T FirstOr<T>(this IEnumerable<T> source, T alternate)
        {
            var first = source.Take(1).ToList();
            return first.Any() ? first.First() : alternate;
        }
    }
}
