// Exemplo: a parte do programa de PDV que usa o Bloco X (Beltaro.BlocoX).
// Uso: mono BlocoX.exe <servidor> <banco> <usuário> <senha> <código da filial> <terminal> <equipamento> <pasta>
//                      <assunto do certificado da loja> <início do Bloco X yyyyMMdd> [segundos de espera]
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Beltaro.BlocoX;

class Program
{
    static void Main(string[] args)
    {
        // Configuração do Bloco X (BX.cfg ao lado da DLL): a conexão que o bloqueio do estoque usa.
        var conexao = "data source=" + args[0] + ";initial catalog=" + args[1] + ";user id=" + args[2] + ";password=" + args[3] + ";";
        new Main().Gravar(new ConfigFile
        {
            InfoConexao = new InfoConexaoModel { Servidor = args[0], BD = args[1], Usuario = args[2], Senha = args[3], ConnectionString = conexao },
            CodigoFilial = args[4]
        });

        var main = new Main { UsaCertDb = false, CertSubject = args[8], IntervaloSegundos = 2, IntervaloConsulta = 2 };
        main.IniciarBlocoX(false, args[2], args[3], args[0], args[1], args[7], args[4], args[5], args[6], "1.0", "123456",
            DateTime.ParseExact(args[9], "yyyyMMdd", CultureInfo.InvariantCulture), 0);
        Imprimir(main);

        var fimDoMesPassado = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
        Console.WriteLine("Estoque mensal de " + fimDoMesPassado.ToString("MM/yyyy") + ": ID_BLOCOX " + main.GerarUmArquivo(2, fimDoMesPassado, 0, 0, ""));
        Imprimir(main);

        // O temporizador do Bloco X segue com os arquivos pendentes (transmite e consulta).
        var espera = args.Length > 10 ? int.Parse(args[10]) : 10;
        for (int i = 0; i < espera; i++)
        {
            Thread.Sleep(1000);
            Imprimir(main);
        }
        Console.WriteLine("Arquivos na fila: " + main.QtdeArquivosFilaProcessamento + "; PAF bloqueado: " + main.BloquearPAF);
        main.EncerrarBlocoX();

        // Recibos aceitos pela SEF: BLOCOX\RECIBO\R_<arquivo>, no caminho como o Bloco X o monta.
        var recibos = (args[7].EndsWith(@"\") ? args[7] : args[7] + @"\") + @"BLOCOX\RECIBO\R_";
        foreach (var recibo in Directory.GetFiles(Path.GetDirectoryName(recibos), Path.GetFileName(recibos) + "*"))
            Console.WriteLine("Recibo " + recibo + ":" + Environment.NewLine + File.ReadAllText(recibo));
    }

    static void Imprimir(Main main)
    {
        for (var mensagem = main.MessagePdv(); mensagem != ""; mensagem = main.MessagePdv())
            Console.WriteLine("PDV: " + mensagem);
    }
}
