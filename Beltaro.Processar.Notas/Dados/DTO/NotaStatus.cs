/*
 * Identifies a note by branch, number and series, and carries two integer status codes.
 */
namespace Beltaro.Processar.Notas.Dados.DTO
{
    public class NotaStatus
    {
        public string Codigo_filial { get; set; }
        public string Nf_numero { get; set; }
        public string Serie_Nf { get; set; }
        public int status_nfe { get; set; }
        public int log_status_nfe { get; set; }
    }
}
