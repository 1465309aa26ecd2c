/*
 * Runs each embedded resource of this assembly whose name contains ".sql" against the connection
 * passed in, in the order GetManifestResourceNames returns them.
 */
using System;
using Beltaro.BlocoX.Util;
using System.Reflection;
using System.Resources;
using System.Data.SqlClient;

namespace Beltaro.BlocoX.Repositorio
{
    public class ScriptsSQL
    {
        public void ExecutarScripts(SqlConnection sqlCon)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            string[] lstScripts = assembly.GetManifestResourceNames();

            foreach (string script in lstScripts)
            {
                // The test matches ".sql" anywhere in the resource name, not only as the
                // extension.
                if (script.Contains(".sql"))
                {
                    using (System.IO.Stream stream = assembly.GetManifestResourceStream(script))
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            string script_txt = reader.ReadToEnd();

                            // The full text of each script goes to SqlUtil.ExecuteScripts on the
                            // same connection.
                            SqlUtil.ExecuteScripts(sqlCon, script_txt);


                        }
                    }
                }
            }
        }


    }
}
