namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    /// <summary>
    /// Consultas do processamento de notas. STATUS_NFE: 1 aguardando retorno, 3 rejeitada, 5 autorizada,
    /// 40 aguardando cancelamento, 45 cancelamento rejeitado, 49 cancelada, 50 aguardando inutilização,
    /// 55 inutilização rejeitada, 59 inutilizada, 70 denegada. LOG_STATUS_NFE: 0 venda ainda não tratada, 1 venda cancelada.
    /// </summary>
    public class QueriesRepositorio
    {
        public string QueryConsultaNfsPendentes()
        {
            return "LX_CONSULTA_NFS_PENDENTES";
        }

        public string QueryLimpaRepositorio()
        {
            return "DELETE FROM LJ_NFE_RETORNO_SEFAZ WHERE DATA_PROCESSAMENTO < DATEADD(DAY, -30, GETDATE())";
        }

        public string QueryRetornaStatusNota()
        {
            return "SELECT STATUS_NFE FROM LOJA_NOTA_FISCAL WHERE CODIGO_FILIAL = @Codigo_Filial AND NF_NUMERO = @nf_numero AND SERIE_NF = @serie_nf";
        }

        public string RetornaStatusNotaCompleto()
        {
            return "SELECT CODIGO_FILIAL, NF_NUMERO, SERIE_NF, STATUS_NFE, LOG_STATUS_NFE FROM LOJA_NOTA_FISCAL WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryLxProcRetornoSefazNfe()
        {
            return "EXEC DBO.LX_PROC_RETORNO_SEFAZ_NFE @mensagem, @tipoMsg, @chaveNfe";
        }

        public string QueryAtualizaEdiArquivo()
        {
            return "UPDATE LJ_EDI_ARQUIVO SET ULT_STATUS_RET_CONSULTA = @cStat, DATA_ULT_RET_CONSULTA = GETDATE() WHERE CHAVE_NFE = @chaveNfe";
        }

        public string QueryAtualizaXmlRetornoNfe()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET XML_RETORNO = @XMLRETORNO WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusAutorizacao()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 5, LOG_STATUS_NFE = 0, PROTOCOLO_AUTORIZACAO_NFE = @nProt, DATA_AUTORIZACAO_NFE = CAST(@strDhRetorno AS DATETIME) " +
                   "WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusCancelamento()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 49, LOG_STATUS_NFE = 0, NOTA_CANCELADA = 1, PROTOCOLO_CANCELAMENTO_NFE = @nProt, DATA_CANCELAMENTO_NFE = CAST(@strDhRetorno AS DATETIME) " +
                   "WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusInutilizacao()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 59, LOG_STATUS_NFE = 0, NOTA_CANCELADA = 1, MOTIVO_CANCELAMENTO_NFE = @MotivoCanc, PROTOCOLO_CANCELAMENTO_NFE = @nProt, DATA_CANCELAMENTO_NFE = CAST(@strDhRetorno AS DATETIME) " +
                   "WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusRejeicao()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 3 WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusRejeicaoCanc()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 45 WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusRejeicaoInut()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 55 WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusAguardCanc()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 40 WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryAtualizaStatusAguardInut()
        {
            return "UPDATE LOJA_NOTA_FISCAL SET STATUS_NFE = 50 WHERE CODIGO_FILIAL = @Codigo_filial AND NF_NUMERO = @Nf_numero AND SERIE_NF = @Serie_Nf";
        }

        public string QueryLxCancelInvoice()
        {
            return "EXEC DBO.LX_CANCEL_INVOICE @codigoFilial, @nfNumero, @serieNf, @data";
        }

        public string QueryGravarLog()
        {
            return "INSERT INTO LOJA_NOTA_FISCAL_LOG (PROCEDURE_GRAVAR, ERRMSG, MSG_RETORNO, CHAVE_NFE, CODIGO_FILIAL, NF_NUMERO, SERIE_NF, COD_LAYOUT, GUID_VENDA_SAT, DATA_LOG) " +
                   "VALUES (@XMLProcedureGravar, @ERRMSG, @MSG_Retorno, @ChaveNFe, @Codigo_filial, @NFNumero, @SerieNF, @COD_LAYOUT, @GuidVendaSAT, GETDATE())";
        }
    }
}
