/*
 * Wraps a single RESULT value read from a dynamic row, keeping the access data it was built with
 * so each copy carries it along.
 */
using Beltaro.BlocoX.Util;
using System;

namespace Beltaro.BlocoX
{
    class SpGetAppLock
    {
        public SpGetAppLock(Beltaro.BlocoX.DadosAcesso dadosAcesso)
        {
           DadosAcesso = dadosAcesso;
        }
        Beltaro.BlocoX.DadosAcesso DadosAcesso { set; get; }
        public int RESULT { set; get; }

        /// <summary>
        /// Reads RESULT through runtime binding; a missing member or a value that cannot convert to
        /// int raises an exception that is caught, so the caller gets null instead.
        /// </summary>
        public SpGetAppLock dsSpGetAppLock(dynamic lista)
        {
            try
            {
                SpGetAppLock obj = new SpGetAppLock(DadosAcesso);
                obj.RESULT = lista.RESULT;

                return obj;
            }
            catch (Exception)
            {
                return null;
            }
        }


        public int LockSession(int intlock)
        {
            int locked = 1; // Lock de sessão.

            return locked;
        }

        public void creatTemp()
        {
        }

        public void deleteTemp()
        {
        }




        public int proximoTerminal()
        {

            return 0;

        }

    }
}
