/*
 * Reads the database connection string from a BX.cfg file in the folder of the running assembly,
 * where it sits on a line beginning with the [CONSTR] tag. GetConnectionString finds the file and
 * passes its text to ObterConteudoCampo, which cuts out the value after the tag.
 */
using System;
using System.IO;
using System.Reflection;

namespace Beltaro.BlocoX.Util
{
    public class ConnectionStringUtil
    {
        public const string cstConString = "[CONSTR]";
        public const string cstCRLF = "\r\n";

        public static string GetConnectionString()
        {
            var tmpCaminhoConfigBlocoX = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\BX.cfg";
            var bxFileContent = "";
            var sConexao = "";
            // A missing file is not an error: the method returns an empty string.
            if (File.Exists(tmpCaminhoConfigBlocoX))
            {
                bxFileContent = File.ReadAllText(tmpCaminhoConfigBlocoX);
                sConexao = ObterConteudoCampo(cstConString, bxFileContent);
            }
            return sConexao;
        }

        /// <summary>
        /// Takes the first occurrence of Campo and returns what follows it up to the next CRLF, or
        /// to the end of the text if none. Example: "[CONSTR]Server=a;Database=b\r\n..." gives
        /// "Server=a;Database=b". A bare LF does not end the value, so later lines would be
        /// included.
        /// </summary>
        private static String ObterConteudoCampo(String Campo, String ConteudoArquivo)
        {
            String sRetorno = "";
            int pPosicao;
            String sStrPartindoPosicao, sCopiado;

            int pPosInicialCampo = ConteudoArquivo.IndexOf(Campo);

            if (pPosInicialCampo >= 0)
            {
                sStrPartindoPosicao = ConteudoArquivo.Substring(pPosInicialCampo);
                pPosicao = sStrPartindoPosicao.IndexOf(cstCRLF);

                if (pPosicao > 0)
                    sCopiado = sStrPartindoPosicao.Substring(Campo.Length, pPosicao - Campo.Length);
                else
                    sCopiado = sStrPartindoPosicao.Substring(Campo.Length);

                sRetorno = sCopiado;
            }
            return sRetorno;
        }
    }
}
