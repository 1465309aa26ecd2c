/*
 * Stores, inactivates and reads branch digital certificates in the BLOCOX_CERTIFICADO_DIGITAL
 * table, and reads a branch identification string built from the store and branch tables. The two
 * write methods open their own connection from ConnectionStringUtil and add their affected-row
 * counts to the static contador. The two read methods use a connection supplied by the caller,
 * opening it if needed and leaving it open. Every method except ObterInformacoesAdicionais
 * rethrows SqlException as a plain Exception carrying only the message.
 */
using Beltaro.BlocoX.Models;
using Beltaro.BlocoX.Transmissao.PriviNia.DTO;
using Beltaro.BlocoX.Util;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.BlocoX.Repositorio
{
    /// <summary>
    /// All members are static, so contador is shared by every caller in the process and is never
    /// reset here; callers read it or set it to zero through Contador.
    /// </summary>
    public class CertificadoDigitalRepositorio
    {
        /// <summary>
        /// Atributo que recebe o número de linhas afetadas pelas operações de insert, update e delete no banco de dados.
        /// </summary>
        private static int contador;

        /// <summary>
        /// Encapsulamento do atributo contador
        /// </summary>
        public static int Contador { get => contador; set => contador = value; }
        /// <summary>
        /// Metódo responsável fazer o insert, update e select dos certificados digitais de uma filial.
        /// </summary>
        /// <param name="certificadoDigitalModel">Objeto certificadoDigitalModel com os dados do certificado, para inserir no banco de dados.</param>
        public static void InserirCadeiaDeCertificadoNoBancoDeDados(CertificadoDigitalModel certificadoDigitalModel)
        {
            // Only a null certificate is rejected; an empty string passes this check and is stored
            // as it is.
            if (certificadoDigitalModel.CertificadoCripto == null)
            {
                throw new Exception("Antes de prosseguir será necessário informar um certificado válido na pesquisa.");
            }

            string strConnectionString = ConnectionStringUtil.GetConnectionString();
            try
            {
                using (SqlConnection sqlCon = new SqlConnection(strConnectionString))
                {
                    // The batch looks for an active row of this branch with the same start and end
                    // dates. If there is none, it inserts one; otherwise it overwrites that row,
                    // so repeated calls with the same dates update rather than duplicate. Each
                    // branch then selects the active certificate whose window, from the start date
                    // through one day past the end date, includes the server's current time.
                    // ExecuteNonQuery returns no rows, so that result set is not read.
                    SqlCommand sqlCmd = new SqlCommand(
                        "IF NOT EXISTS(SELECT TOP 1 * FROM DBO.BLOCOX_CERTIFICADO_DIGITAL " +
                        "WHERE DATA_INI_VALIDADE = @DATA_INI_VALIDADE AND DATA_FIM_VALIDADE = @DATA_FIM_VALIDADE AND INATIVO = 0 AND CODIGO_FILIAL = @CODIGO_FILIAL) " +
                        "BEGIN " +
                        "INSERT INTO dbo.BLOCOX_CERTIFICADO_DIGITAL(CODIGO_FILIAL," +
                        "                                           CERTIFICADO," +
                        "                                           DATA_INI_VALIDADE," +
                        "                                           DATA_FIM_VALIDADE," +
                        "                                           INATIVO," +
                        "                                           DATA_PARA_TRANSFERENCIA) VALUES(@codigo_filial, @certificado, @data_ini_validade, @data_fim_validade, @inativo, getdate()) " +
                        "SELECT TOP 1 * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where getdate() between @data_ini_validade and DateAdd(day, 1, @data_fim_validade ) AND INATIVO = 0 and CODIGO_FILIAL = @codigo_filial " +
                        "END " +
                        "ELSE " +
                        "BEGIN " +
                        "UPDATE dbo.BLOCOX_CERTIFICADO_DIGITAL SET CODIGO_FILIAL = @codigo_filial, CERTIFICADO = @certificado, DATA_INI_VALIDADE = @data_ini_validade, DATA_FIM_VALIDADE = @data_fim_validade , INATIVO = @inativo, DATA_PARA_TRANSFERENCIA = getdate()  where DATA_INI_VALIDADE = @data_ini_validade AND DATA_FIM_VALIDADE = @data_fim_validade AND INATIVO = 0  and CODIGO_FILIAL = @codigo_filial " +
                        "SELECT TOP 1 * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where getdate() between @data_ini_validade and DateAdd(day, 1, @data_fim_validade ) AND INATIVO = 0 and CODIGO_FILIAL = @codigo_filial " +
                        "END ", sqlCon);

                    // Single quotes are stripped from the branch code, so O'1 is stored and
                    // matched as O1. A null code throws NullReferenceException, which the catch
                    // below does not wrap.
                    sqlCmd.Parameters.AddWithValue("@codigo_filial", SqlDbType.NVarChar).Value = certificadoDigitalModel.Codigo_filial.Replace("'", "");
                    sqlCmd.Parameters.AddWithValue("@certificado", SqlDbType.Text).Value = certificadoDigitalModel.CertificadoCripto;
                    sqlCmd.Parameters.AddWithValue("@data_ini_validade", SqlDbType.DateTime).Value = certificadoDigitalModel.Data_ini_validade;
                    sqlCmd.Parameters.AddWithValue("@data_fim_validade", SqlDbType.DateTime).Value = certificadoDigitalModel.Data_fim_validade;
                    sqlCmd.Parameters.AddWithValue("@inativo", SqlDbType.Bit).Value = certificadoDigitalModel.Inativo ? 1 : 0;
                    sqlCmd.Parameters.AddWithValue("@data_para_transferencia", SqlDbType.DateTime).Value = DateTime.Now;

                    sqlCon.Open();
                    int intExecute = sqlCmd.ExecuteNonQuery();
                    // The count from this call is added to the shared contador: with 0 before and
                    // one row changed, it becomes 1.
                    if (contador == 0)
                    {
                        contador = intExecute;
                    }
                    else
                        contador += intExecute;
                }
            }
            catch (SqlException e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Método responsável por inativar um determinado(s) certificado(s).
        /// </summary>
        /// <param name="id">Identificador(es) do(s) certificado(s) a inativar, separados por vírgula</param>
        public static void InativarCertificadosPorFilial(string id)
        {
            string strConnectionString = ConnectionStringUtil.GetConnectionString();
            // Each comma-separated id gets its own connection and UPDATE, so "3,7" runs two
            // statements. Nothing wraps them in a transaction, so a failure on 7 leaves 3 already
            // inactivated and stops the loop.
            string[] idCertificado = id.Split(',');

            foreach (string idValue in idCertificado)
            {
                try
                {
                    using (SqlConnection sqlCon = new SqlConnection(strConnectionString))
                    {
                        SqlCommand sqlCmd = new SqlCommand(
                            "UPDATE dbo.BLOCOX_CERTIFICADO_DIGITAL SET INATIVO = 1 WHERE ID = @Id", sqlCon);

                        sqlCmd.Parameters.AddWithValue("@Id", SqlDbType.Int).Value = idValue.Replace("'", "");
                        sqlCon.Open();
                        int intExecute = sqlCmd.ExecuteNonQuery();

                        // contador keeps adding across ids: starting at 0, two ids that each match
                        // one row leave it at 2.
                        if (contador == 0)
                        {
                            contador = intExecute;
                        }
                        else
                            contador += intExecute;
                    }
                }
                catch (SqlException e)
                {
                    throw new Exception(e.Message);
                }
            }
        }

        /// <summary>
        ///  Método para obter a lista de certificados digitais do bloco X.
        /// </summary>
        /// <param name="codigoFilial"></param>
        /// <param name="bExibirInativos"></param>
        /// <returns>CertificadoDigital DTO</returns>
        public static CertificadoDigitalDTO ObterListaCadeiaDeCertificados(string codigoFilial, SqlConnection sqlConnection, bool bExibirInativos = false)
        {
            CertificadoDigitalDTO certificadoDigitalDTO = new CertificadoDigitalDTO();
            try
            {
                string queryMontada = string.Empty;
                // bExibirInativos only chooses which query text from Queries runs; both queries
                // get the same @codigo_filial.
                if (!bExibirInativos)
                {
                    queryMontada = string.Format(Queries.RetornarCertificadosDigitaisQuery);
                }
                else
                {
                    queryMontada = string.Format(Queries.RetornarCertificadosDigitaisInativosQuery);
                }

                SqlCommand sqlCmd = new SqlCommand(queryMontada, sqlConnection);

                sqlCmd.Parameters.AddWithValue("@codigo_filial", SqlDbType.NVarChar).Value = codigoFilial;

                // The connection is opened only when it is not already open, and it is left open,
                // so the caller still owns it and must dispose of it.
                if (sqlConnection.State != ConnectionState.Open)
                {
                    sqlConnection.Open();
                }

                using (SqlDataReader reader = sqlCmd.ExecuteReader())
                {
                    // Each row replaces the previous DTO, so the result holds the last row read.
                    // With no rows, the empty DTO created above is returned.
                    while (reader.Read())
                    {
                        certificadoDigitalDTO = new CertificadoDigitalDTO(reader);
                    }
                }

            }
            catch (SqlException e)
            {
                throw new Exception(e.Message);
            }

            return certificadoDigitalDTO;
        }

        /// <summary>
        /// Método responsável por retornar no banco de dados uma string com os códigos e os documentos de/da uma loja referente a mesma filial.
        /// </summary>
        /// <param name="codigoFilial">Código da filial pesquisada</param>
        /// <param name="sqlConnection">Conexão do SqlConnection</param>
        /// <returns>Retorna string com os códigos e documentos de/da uma loja</returns>
        public static string ObterInformacoesAdicionais(string codigoFilial, SqlConnection sqlConnection)
        {
            string strRetorno = string.Empty;

            // Joins the store code with the trimmed CGC_CPF of the store's branch and with that of
            // the branch's matrix, found through F.MATRIZ.
            SqlCommand sqlCmd = new SqlCommand(
                         " SELECT L.CODIGO_FILIAL + RTRIM(F.CGC_CPF) + RTRIM(M.CGC_CPF) " +
                         "FROM LOJAS_VAREJO L " +
                         "INNER JOIN FILIAIS F " +
                         "ON L.FILIAL = F.FILIAL " +
                         "INNER JOIN FILIAIS M " +
                         "ON F.MATRIZ = M.FILIAL " +
                         "WHERE L.CODIGO_FILIAL = @CodigoFilial", sqlConnection);

            sqlCmd.Parameters.AddWithValue("@CodigoFilial", SqlDbType.VarChar).Value = codigoFilial.Replace("'", "");

            if (sqlConnection.State != ConnectionState.Open)
            {
                sqlConnection.Open();
            }

            // ExecuteScalar gives the first column of the first row, so with no matching store the
            // cast returns null. A SqlException raised here is not wrapped.
            strRetorno = (string)sqlCmd.ExecuteScalar();

            return strRetorno;
        }
    }
}
