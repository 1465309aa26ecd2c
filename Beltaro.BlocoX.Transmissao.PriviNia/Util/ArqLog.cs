/*
 * Appends timestamped lines to a log file in a folder that defaults to the system temp path. The
 * file name carries only the day of the month, so the same file comes back the next month, and
 * GravarArquivo deletes it first when its last write belongs to an earlier month.
 */
using System;
using System.IO;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public class ArqLog
    {
        private string m_strPathArq;

        public ArqLog()
        {
            m_strPathArq = Path.GetTempPath();
            if (m_strPathArq.PadRight(1) != @"\")
            {
                m_strPathArq += @"\";
            }
        }

        public string PathArq
        {
            get => (this.m_strPathArq);
            // Adds a trailing backslash so file names can be concatenated straight onto the path.
            set => (m_strPathArq) = ((value.PadRight(1) == @"\") ? (value) : (value + @"\"));
        }

        public void GravarArquivo(string strInfo)
        {
            // Verifica o nome do Arquivo
            int Mes, Ano;
            string sArqLog = GeraNomeArquivo(out Mes, out Ano);

            // Se ele existe, verifica se eh do mes atual
            if (File.Exists(sArqLog))
            {
                // lastwrite
                DateTime DtModArq = File.GetLastWriteTime(sArqLog);
                // Year times 100 plus month gives one comparable number: a file last written in
                // month 3 gives Y*100+3, below Y*100+4 when writing in month 4, so the old content
                // is dropped.
                if ((DtModArq.Year * 100 + DtModArq.Month) < (Ano * 100 + Mes))
                {
                    // Nao eh do mesmo mes/ano , entao apaga
                    File.Delete(sArqLog);
                }
            }

            // Monta Texto a ser gravado
            string strNewValue =
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss - ") +
                strInfo + "\r\n";
            try
            {
                // AppendText creates the file when it was just deleted or never existed.
                using (var fileLog = File.AppendText(sArqLog))
                {
                    fileLog.Write(strNewValue);
                    fileLog.Flush();
                    fileLog.Close();
                }
            }
            catch (Exception tException)
            {
                throw new Exception(tException.Message, tException);
            }
        }

        private string GeraNomeArquivo(out int Mes, out int Ano)
        {
            DateTime Hoje = DateTime.Now;

            Mes = Hoje.Month;
            Ano = Hoje.Year;


            return (m_strPathArq + "LXBX" + Hoje.Day.ToString("00") + ".LOG");
        }        
    }
}
