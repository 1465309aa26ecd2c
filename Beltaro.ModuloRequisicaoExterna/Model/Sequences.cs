namespace Beltaro.ModuloRequisicaoExterna.Model
{
    public class Sequences
    {
        public string NumPreSaleDav { get; set; }
        public int NumOrder { get; set; }
        public int NumCre { get; set; }

    }
}
