using System;
using Microsoft.Win32;


namespace Beltaro.POS1985.BO.MODEL
{
    public static class RegistryUtil
    {

        #region LerRegistry

        /// <summary>
        /// Método para ler o valor da chave
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public static string LerRegistro(string valor, string appName)
        {

            // CreateSubKey makes the key under HKEY_CURRENT_USER if absent. A missing value gives
            // an empty string; a non-string value or any other error is logged and also gives an
            // empty string, never null.
            try
            {
                // create the sub key or open it if already exits. 
                using (RegistryKey sKey = Registry.CurrentUser.CreateSubKey("Software\\Beltaro Sistemas\\" + appName))
                {
                    return (((string)sKey.GetValue(valor)) ?? "");
                }

            }
            catch (Exception ex)
            {
                LogUtil.GravarLogErro(string.Format("Atualizador automático: Erro ao ler dados do Registry. \n {0} ", ex.Message), false);
                return string.Empty;
            }


        }

        #endregion


        
    }
}
