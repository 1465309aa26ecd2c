/*
 * Supplies fixed T-SQL text for reading and writing the BLOCOX_CERTIFICADO_DIGITAL table, as
 * static properties that callers run with their own @codigo_filial and related parameters.
 */
using System;

namespace Beltaro.BlocoX
{
    public class Queries
    {
        #region INSERIR_OU_ATUALIZAR_CERTIFICADO
        public static string InserirOuAtualizarCertificadoQuery
        {
            get
            {
                return "IF NOT EXISTS(SELECT TOP 1 * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where CODIGO_FILIAL = @codigo_filial AND getdate() between DATA_INI_VALIDADE and DateAdd(day, 1, DATA_FIM_VALIDADE) AND INATIVO = 0) " +
                       "BEGIN " +
                       "INSERT INTO dbo.BLOCOX_CERTIFICADO_DIGITAL(CODIGO_FILIAL,                                            CERTIFICADO,                                            DATA_INI_VALIDADE,                                            DATA_FIM_VALIDADE,                                            INATIVO,                                            DATA_PARA_TRANSFERENCIA) VALUES" +
                                                                   "(@codigo_filial, @certificado, @data_ini_validade, @data_fim_validade, @inativo, getdate()) " +
                       "SELECT TOP 1 * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where CODIGO_FILIAL = @codigo_filial AND getdate() between DATA_INI_VALIDADE and DateAdd(day, 1, DATA_FIM_VALIDADE) AND INATIVO = 0 " +
                       "END " +
                       "ELSE " +
                       "BEGIN " +
                       "UPDATE dbo.BLOCOX_CERTIFICADO_DIGITAL SET CODIGO_FILIAL = @codigo_filial, CERTIFICADO = @certificado, DATA_INI_VALIDADE = @data_ini_validade, DATA_FIM_VALIDADE = @data_fim_validade , INATIVO = @inativo, DATA_PARA_TRANSFERENCIA = getdate()  where CODIGO_FILIAL = @codigo_filial AND getdate() between DATA_INI_VALIDADE and DateAdd(day, 1, DATA_FIM_VALIDADE) AND INATIVO = 0  " +
                       "SELECT TOP 1 * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where CODIGO_FILIAL = @codigo_filial AND getdate() between DATA_INI_VALIDADE and DateAdd(day, 1, DATA_FIM_VALIDADE) AND INATIVO = 0 " +
                       "END ";
            }
        }
        #endregion

        #region RETORNAR_CERTIFICADOS_DIGITAIS
        /// <summary>
        /// Returns at most one active certificate of the branch, the one with the latest
        /// DATA_FIM_VALIDADE; unlike the upsert it does not check that now lies within the
        /// validity, so an expired active row can still be returned.
        /// </summary>
        public static string RetornarCertificadosDigitaisQuery
        {
            get
            {
                return "SELECT top 1 ID, CODIGO_FILIAL, CERTIFICADO, DATA_INI_VALIDADE, DATA_FIM_VALIDADE, INATIVO, DATA_PARA_TRANSFERENCIA FROM DBO.BLOCOX_CERTIFICADO_DIGITAL where Inativo = 0 and CODIGO_FILIAL = @codigo_filial order by DATA_FIM_VALIDADE desc";
            }
        }
        #endregion
        #region RETORNAR_CERTIFICADOS_DIGITAIS_INATIVOS
        /// <summary>
        /// Returns every inactive certificate of the branch, with no TOP and no ORDER BY, so row
        /// order is left to the server.
        /// </summary>
        public static string RetornarCertificadosDigitaisInativosQuery
        {
            get
            {
                return "SELECT ID, CASE WHEN INATIVO = 0 THEN 'ATIVO' ELSE 'INATIVO' END AS CERTIFICADO_VALIDO, CODIGO_FILIAL, CERTIFICADO, DATA_INI_VALIDADE, DATA_FIM_VALIDADE, INATIVO, DATA_PARA_TRANSFERENCIA FROM DBO.BLOCOX_CERTIFICADO_DIGITAL where inativo = 1 and CODIGO_FILIAL = @codigo_filial ";
            }
        }
        #endregion

        #region SCRIPT_CREATE_XSD_ESTOQUE_BLOCOX

        public static String ScriptCreateXsdEstoqueBlocoX
        {
            get
            {
                return "";
            }
        }

        #endregion
    }
}
