/*
 * String-only data holder for a note row. It carries branch, number, series, model, key and status
 * fields, the send URL, and raw JSON and XML payloads. Dapper maps columns onto these properties
 * by name, and the trimming Query in this namespace would trim every one of them.
 */
namespace Beltaro.Processar.Notas.Dados.DTO
{
    public class NotaDTO
    {
        public string Codigo_filial { get; set; }
        public string Filial { get; set; }
        public string Nf_numero { get; set; }
        public string Serie_Nf { get; set; }
        public string Ult_Status_Ret_Consulta { get; set; }
        public string Email_Nfe { get; set; }
        public string Numero_modelo_fiscal { get; set; }
        public string Chave_Nfe { get; set; }
        public string Url_Envio { get; set; }
        public string Lj_lx_id_acao_pdv { get; set; }
        public string StrJson { get; set; }
        public string StrJsonRetorn { get; set; }
        public string XmlRetorno { get; set; }
    }
}
