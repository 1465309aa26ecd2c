/*
 * Supplies the SQL text run against the Bloco X configuration, branch parameter and certificate
 * tables; callers bind @CodigoFilial or the certificate parameters named in each statement.
 */
namespace Beltaro.BlocoX.Transmissao.PriviNia.Repository
{
    public static class QueriesRepository
    {
        /// <summary>
        /// There is no WHERE clause, so every configuration row comes back, whether active or not.
        /// </summary>
        public static string QueriesBuscaUrlBlocoX()
        {
            return "select url_envio ,URL_CONSULTA from dbo.lx_config_blocox ";
        }
        public static string QuerieBuscarParametrosBlocoX()
        {
            // Joins branch to registration by branch name and to configuration by state, so a row
            // appears only for an active configuration (INATIVO = 0) in the branch's state.
            // CERT_SUBJECT concatenates three optional parameter rows, and ISNULL turns a missing
            // one into empty text so the sum is not NULL. For example, with only ECNPJ_A1_1 and
            // ECNPJ_A1_2 present, the subject is their two values joined.
            return "SELECT CONFIG_BLOCOX.URL_ENVIO, CONFIG_BLOCOX.URL_CONSULTA, CLIFOR.CGC_CPF, " +
                " ISNULL(PL1.VALOR_ATUAL, '') + ISNULL(PL2.VALOR_ATUAL, '') + ISNULL(PL3.VALOR_ATUAL, '') AS CERT_SUBJECT , CONFIG_BLOCOX.UF as UF" +
                " FROM DBO.LOJAS_VAREJO (NOLOCK) LOJA " +
                " INNER JOIN DBO.CADASTRO_CLI_FOR(NOLOCK) CLIFOR " +
                " ON LOJA.FILIAL = CLIFOR.NOME_CLIFOR " +
                " INNER JOIN DBO.LX_CONFIG_BLOCOX CONFIG_BLOCOX " +
                " ON CONFIG_BLOCOX.UF = CLIFOR.UF " +
                " LEFT JOIN PARAMETROS_LOJA PL1 " +
                " ON LOJA.CODIGO_FILIAL = PL1.CODIGO_FILIAL AND PL1.PARAMETRO = 'ECNPJ_A1_1' " +
                " LEFT JOIN PARAMETROS_LOJA PL2 " +
                " ON LOJA.CODIGO_FILIAL = PL2.CODIGO_FILIAL AND PL2.PARAMETRO = 'ECNPJ_A1_2' " +
                " LEFT JOIN PARAMETROS_LOJA PL3 " +
                " ON LOJA.CODIGO_FILIAL = PL3.CODIGO_FILIAL AND PL3.PARAMETRO = 'ECNPJ_A1_3' " +
                " WHERE LOJA.CODIGO_FILIAL = @CodigoFilial AND CONFIG_BLOCOX.INATIVO = 0 ";
        }
        /// <summary>
        /// Upsert keyed on SerialNumber: it inserts a new row, or, if one exists, replaces
        /// certificate, subject and transfer date but keeps ISSUER. Either branch then selects
        /// ISSUER, so the caller reads one value back.
        /// </summary>
        public static string InserirOuAtualizarCertificadoQuery =>
                    "IF NOT EXISTS(SELECT * FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where SerialNumber = @SerialNumber) " +
                    "BEGIN " +
                    "INSERT INTO dbo.BLOCOX_CERTIFICADO_DIGITAL(ISSUER, CERTIFICADO, SERIALNUMBER, SUBJECT, DATA_PARA_TRANSFERENCIA) VALUES(@issuer, @certificado, @SerialNumber, @Subject, getdate()) " +
                    "SELECT ISSUER FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where SerialNumber = @SerialNumber " +
                    "END " +
                    "ELSE " +
                    "BEGIN " +
                    "UPDATE dbo.BLOCOX_CERTIFICADO_DIGITAL SET certificado = @certificado, subject = @Subject, DATA_PARA_TRANSFERENCIA = getdate() WHERE SerialNumber = @SerialNumber " +
                    "SELECT ISSUER FROM dbo.BLOCOX_CERTIFICADO_DIGITAL where SerialNumber = @SerialNumber " +
                    "END ";

        /// <summary>
        /// Returns every stored certificate row, with no filter.
        /// </summary>
        public static string RetornarCertificadosDigitaisQuery =>
            "SELECT SEQUENCIAL, ISSUER,CERTIFICADO, SERIALNUMBER, SUBJECT, DATA_PARA_TRANSFERENCIA FROM dbo.BLOCOX_CERTIFICADO_DIGITAL";
    }
}
