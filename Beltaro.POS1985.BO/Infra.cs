/*
 * COM-visible helper that empties the BeltaroUpdate folder in the user's temp path once an update
 * is in place. LimparAmbiente deletes the files only when two conditions hold: the service-pack
 * version read from PackInfo.bin matches the one in the PARAMETROS table, and the registry's
 * default directory does not resolve to this machine. Registry values are read under AppName and
 * the SQL password comes from LxHash, so a COM client must set both fields before calling it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Beltaro.POS1985.BO.MODEL;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace Beltaro.POS1985.BO
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Infra
    {
        /// <summary>
        /// Passed to every RegistryUtil.LerRegistro call here and used as the SQL application name.
        /// </summary>
        public string AppName;
        /// <summary>
        /// Trimmed and used as the SQL password when SQL authentication applies; if it is null,
        /// CriarStringConexaoSql throws.
        /// </summary>
        public string LxHash;

        public void LimparAmbiente()
        {
            //Obtém infos das versões (BD e Instalada)
            string VersaoServicePackInstalada = GetVersionInstalled();
            string VersaoServicePackBanco = GetVersionDb();

            if (IsLocalPath())
                return;

            // GetVersionDb returns an empty string on any database error, so cleanup is then
            // skipped unless PackInfo.bin is empty too.
            if (VersaoServicePackInstalada != VersaoServicePackBanco)
                return;

            try
            {
                //Deleta arquivos da pasta: C:\Users\<user>\AppData\Local\Temp\BeltaroUpdate
                List<string> arquivos = new List<string>(Directory.GetFiles(Path.Combine(Path.GetTempPath() + @"BeltaroUpdate\")));
                // Directory.GetFiles lists files only, not subfolders. A missing folder or a
                // locked file raises an IOException, which stops the loop and lands in the catch.
                arquivos.ForEach(File.Delete);
            }
            catch (IOException ex)
            {
                LogUtil.GravarLogErro(ex.Message);
            }
        }

        private bool IsLocalPath()
        {
            //Obtém infos da rede: Caminho e IPs
            bool isLocal = false;
            // Exceptions from Uri parsing or DNS lookups are not caught here and propagate out of
            // LimparAmbiente.
            Uri uri = new Uri(RegistryUtil.LerRegistro("Default directory", AppName));
            IPAddress[] hostIPs = Dns.GetHostAddresses(uri.Host);
            IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

            //Faz a compração dos IPs para identificar se se trata de uma máquina local ou em rede
            foreach (IPAddress hostIP in hostIPs)
            {
                // A loopback address ends the scan with false; otherwise the first host address
                // that is also one of this machine's own addresses sets true and ends it.
                if (IPAddress.IsLoopback(hostIP)) break;
                if (localIPs.Contains(hostIP))
                {
                    isLocal = true;
                }
                if (isLocal) break;
            }

            return isLocal;
        }

        private string GetVersionInstalled()
        {
            string versao;
            //Obtém o caminho do serviço instalado a partir do regedit
            string caminhoDoServicePack = RegistryUtil.LerRegistro("Default directory", AppName) + "ServicePack";
            string localFileName = Path.Combine(caminhoDoServicePack, "PackInfo.bin");

            try
            {
                using (TextReader reader = new StreamReader(localFileName))
                {
                    versao = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Any read failure, including a missing PackInfo.bin, yields this fixed string
                // rather than an exception.
                versao = "7.X.X SP X";
            }

            return versao;
        }

        private string GetVersionDb()
        {
            string versao;
            string sql = "SELECT VALOR_ATUAL FROM PARAMETROS WHERE PARAMETRO = 'VERSAO_SERVICE_PACK_LOJA'";

            //Tratativa para extrair a versão do service pack ATIVO
            using (SqlConnection con = new SqlConnection(this.CriarStringConexaoSql()))
            {
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    try
                    {
                        con.Open();
                        // When no row matches, ExecuteScalar returns null and the ToString call
                        // throws into the catch, so the caller gets an empty string.
                        versao = cmd.ExecuteScalar().ToString();
                    }
                    catch (Exception exception)
                    {
                        //Em caso de erro na consulta (banco de dados), retornar vazio
                        LogUtil.GravarLogErro(String.Format("Atualizador automático: Erro ao obter os dados da versão do Service Pack no banco de dados. \n {0} ", exception.Message), true);
                        return "";
                    }
                }
                con.Close();
            }

            return versao;
        }

        private string CriarStringConexaoSql()
        {

            var sqlsb = new SqlConnectionStringBuilder();
            sqlsb.ApplicationName = AppName;
            sqlsb.DataSource = RegistryUtil.LerRegistro("Server", AppName);

            var WindowsAuthentication = RegistryUtil.LerRegistro("Windows authentication", AppName) == "1";
            var User = RegistryUtil.LerRegistro("User name", AppName);
            var Pass = LxHash.Trim();

            if (WindowsAuthentication)
            {
                sqlsb.IntegratedSecurity = true;
            }

            // Windows authentication applies only when the registry value is exactly "1".
            // Otherwise, a user name of " loja " gives UserID "loja" with the trimmed LxHash as
            // password, while an empty user name adds no credentials.
            if (User != "" && WindowsAuthentication == false)
            {
                sqlsb.UserID = User.Trim();
                sqlsb.Password = Pass;
            }

            sqlsb.InitialCatalog = RegistryUtil.LerRegistro("Database", AppName);

            return sqlsb.ConnectionString;
        }
    }
}
