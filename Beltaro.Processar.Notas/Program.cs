namespace Beltaro.Processar.Notas
{
    using Dados.Negocio;
    using Dados.Repositorio;

    internal static class Program
    {
        /// <summary>
        /// Consulta as notas pendentes da loja: NF-e (modelo 55) no serviço de consulta e NFC-e (modelo 65) pela NFCe.FoxPro.
        /// </summary>
        private static void Main()
        {
            var nfe = new Nfe();
            var nfce = new NfCe();
            foreach (var nota in new NotasRepositorio().ObterNotasPendentes())
            {
                if (nota.Numero_modelo_fiscal == "55")
                    nfe.TratarRetornosParaNfe(nota);
                else if (nota.Numero_modelo_fiscal == "65")
                    nfce.TratarRetornosParaNfce(nota);
            }
        }
    }
}
