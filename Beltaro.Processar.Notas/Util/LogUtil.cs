using System;
using System.IO;

namespace Beltaro.Processar.Notas.Util
{
    /// <summary>
    /// Log em arquivo (Beltaro.Processar.Notas.log, na pasta do programa) e no console.
    /// </summary>
    public static class LogUtil
    {
        public static void GravarLogErro(string metodo, string mensagem)
        {
            Gravar("ERRO", metodo, mensagem);
        }

        public static void GravarLogSucesso(string metodo, string mensagem)
        {
            Gravar("SUCESSO", metodo, mensagem);
        }

        private static void Gravar(string tipo, string metodo, string mensagem)
        {
            var linha = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {tipo} {metodo}: {mensagem}";
            Console.WriteLine(linha);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Beltaro.Processar.Notas.log"), linha + Environment.NewLine);
        }
    }
}
