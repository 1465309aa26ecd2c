/*
 * Helpers for files in the temp folder: zipping a file already saved there, reading a file's text,
 * and saving XML under a name dated by day.
 */
using System;
using System.IO;
using System.IO.Compression;
using Beltaro.BlocoX.Transmissao.PriviNia.Excecoes;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public static class Auxiliar
    {
        public static byte[] CompactarArquivo(string nomeArquivo)
        {
            var DirTmp = Path.GetTempPath();
            var zipFileName = Path.Combine(DirTmp,$"{nomeArquivo}.zip");

            // ZipFile.Open in Create mode fails on an existing file, so a zip left by an earlier
            // call is removed first; the new zip stays on disk after its bytes are read.
            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }

            using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(Path.Combine(DirTmp,nomeArquivo), nomeArquivo);
            }

            return File.ReadAllBytes(zipFileName);
        }

        public static string RetornaConteudoDeArquivo(string caminhoArquivo)
        {
            // A missing file yields an empty string instead of an exception.
            return File.Exists(caminhoArquivo) ? File.ReadAllText(caminhoArquivo) : String.Empty;
        }

        public static void GravarArquivoNoDisco(string arquivo)
        {
            var pasta = Path.GetTempPath();
            // The name holds the date as ddMMyyyy, so a second save on the same day replaces the
            // first.
            var caminho = pasta + "ArquivoInformacoesReduzaoZ" + DateTime.Now.ToString("ddMMyyyy") + ".xml";
            if (File.Exists(caminho))
            {
                File.Delete(caminho);
            }
            try
            {
                File.WriteAllText(caminho, arquivo);
            }
            catch (Exception ex)
            {
                throw new SaveException("Falha ao salvar o conteudo do xml em disco.", ex);
            }
        }
    }
}
