/*
 * Appends lines stamped with the current time to BeltaroUpdatelog.txt in the BeltaroUpdate temp
 * folder, but only when the caller passes true.
 */
using System;
using System.IO;

namespace Beltaro.POS1985.BO
{
    public static class LogUtil
    {
        public static void GravarLogErro(string mensagem, bool gravarLog = false)
        {
            if (gravarLog)
            {
                try
                {
                    StreamWriter log;
                    log = new StreamWriter(Path.GetTempPath() + @"BeltaroUpdate\BeltaroUpdatelog.txt", true);
                    log.WriteLine(DateTime.Now + ": " + mensagem);
                    log.Flush();
                    log.Close();
                }
                catch (Exception exception)
                {
                    // This call omits the flag, so it writes nothing and cannot loop when the file
                    // stays unwritable.
                    GravarLogErro(exception.Message);
                }
            }
            
        }
    }
}
