namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class Result
    {
        public bool Resultado { get; set; }
        public string Mensagem { get; set; }
    }
}
