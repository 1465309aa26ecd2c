/*
 * Holds nine string properties and no behaviour, so other code fills and reads all of them.
 */
namespace Beltaro.Processar.Notas.Dados.DTO
{
    public class LogDTO
    {
        public string XMLProcedureGravar { get; set; }
        public string ERRMSG { get; set; }
        public string MSG_Retorno { get; set; }
        public string ChaveNFe { get; set; }
        public string Codigo_filial { get; set; }
        public string NFNumero { get; set; }
        public string SerieNF { get; set; }
        public string COD_LAYOUT { get; set; }
        public string GuidVendaSAT { get; set; }
    }
}
