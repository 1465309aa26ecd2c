using System;
using System.IO;

namespace Beltaro.ModuloRequisicaoExterna.Util
{
    public static class Log
    {
        public static void error(string mensagem)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "ModuloRequisicaoExterna.log"),
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " ERRO " + mensagem + Environment.NewLine);
        }
    }
}
