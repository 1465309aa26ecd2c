// Substitui a biblioteca Beltaro.NFCe.FoxPro do fabricante (não distribuída), só com o que Beltaro.Processar.Notas chama:
// FromImpressaoNFCe monta o pedido (StrJson) com a nota lida no banco da loja; Consulta/Cancela/Inutiliza o enviam
// por POST à URL recebida e devolvem o RetornoNFCe lido da resposta (StrJsonRetorn).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Beltaro.NFCe.FoxPro
{
    public class RetornoNFCe
    {
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string Autorizacao { get; set; }
        public string CancInut { get; set; }
        public string chNFe { get; set; }
        public string nProt { get; set; }
        public string dhRetorno { get; set; }
    }

    public abstract class PedidoNFCe
    {
        public string ConnectionString { get; set; }
        public string StrJson { get; protected set; }
        public string StrJsonRetorn { get; protected set; }

        protected void MontarPedido(string operacao, string filial, string serie, string nfNumero, string versao, short ambiente, Dictionary<string, object> campos)
        {
            var pedido = new Dictionary<string, object> { ["operacao"] = operacao, ["versao"] = versao, ["tpAmb"] = ambiente, ["filial"] = filial, ["serie"] = serie, ["nNF"] = nfNumero };
            using (var cn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand("SELECT N.CODIGO_FILIAL, N.CHAVE_NFE FROM LOJA_NOTA_FISCAL N INNER JOIN LOJAS_VAREJO L ON L.CODIGO_FILIAL = N.CODIGO_FILIAL WHERE L.FILIAL = @filial AND N.SERIE_NF = @serie AND N.NF_NUMERO = @nfNumero", cn))
            {
                cmd.Parameters.AddWithValue("@filial", filial);
                cmd.Parameters.AddWithValue("@serie", serie);
                cmd.Parameters.AddWithValue("@nfNumero", nfNumero);
                cn.Open();
                using (var r = cmd.ExecuteReader())
                    if (r.Read())
                    {
                        pedido["codigoFilial"] = r.GetString(0);
                        pedido["chNFe"] = r.IsDBNull(1) ? null : r.GetString(1);
                    }
            }
            foreach (var campo in campos)
                pedido[campo.Key] = campo.Value;
            StrJson = new JavaScriptSerializer().Serialize(pedido);
        }

        protected RetornoNFCe Enviar(string url)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                StrJsonRetorn = web.UploadString(url, StrJson);
            }
            return new JavaScriptSerializer().Deserialize<RetornoNFCe>(StrJsonRetorn);
        }
    }

    public class ConsultaNFCe : PedidoNFCe
    {
        public void FromImpressaoNFCe(string filial, string nfNumero, string serie, string contingencia, string consultaSituacao, string tipoEmissao, string versao, short ambiente)
        {
            MontarPedido("CONSULTA", filial, serie, nfNumero, versao, ambiente, new Dictionary<string, object>
                { ["contingencia"] = contingencia, ["consultaSituacao"] = consultaSituacao, ["tpEmis"] = tipoEmissao });
        }

        public RetornoNFCe Consulta(string url) => Enviar(url);
    }

    public class CancelaNFCe : PedidoNFCe
    {
        public void FromImpressaoNFCe(string filial, string nfNumero, string serie, string versao, short ambiente)
        {
            MontarPedido("CANCELAMENTO", filial, serie, nfNumero, versao, ambiente, new Dictionary<string, object>());
        }

        public RetornoNFCe Cancela(string url) => Enviar(url);
    }

    public class InutilizaNFCe : PedidoNFCe
    {
        public void FromImpressaoNFCe(string filial, string serie, string nfInicial, string nfFinal, string justificativa, string versao, short ambiente)
        {
            MontarPedido("INUTILIZACAO", filial, serie, nfInicial, versao, ambiente, new Dictionary<string, object>
                { ["nNFIni"] = nfInicial, ["nNFFin"] = nfFinal, ["xJust"] = justificativa });
        }

        public RetornoNFCe Inutiliza(string url) => Enviar(url);
    }
}
