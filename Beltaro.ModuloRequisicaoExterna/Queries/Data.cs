namespace Beltaro.ModuloRequisicaoExterna.Queries
{
    public class Data
    {

        #region "INSERT"

        public static string InsertLojaRe()
        {
            return string.Format("INSERT INTO LJ_RE( \r\n" +
                "                                                                    CODIGO_FILIAL,\r\n" +
                "                                                                    DATA_HORA_RE, \r\n" +
                "                                                                    CRE, \r\n" +
                "                                                                    ORIGEM, \r\n" +
                "                                                                    VALOR_RE, \r\n" +
                "                                                                    SITUACAO, \r\n" +
                "                                                                    PEDIDO\r\n" +
                "                                                                )\r\n" +
                "                                                        VALUES  (    \r\n" +
                "                                                                    @CodigoFilial,\r\n" +
                "                                                                    @DataHora,\r\n" +
                "                                                                    @Cre,\r\n" +
                "                                                                    @Origem,\r\n" +
                "                                                                    @ValorRe,\r\n" +
                "                                                                    @Situacao,\r\n" +
                "                                                                    @Pedido\r\n" +
                "                                                                ) \r\n" +
                "                                        ");
        }

        public static string LojaReDenied()
        {
            return string.Format("UPDATE LJ_RE SET SITUACAO = @Situacao , MOTIVO_DENEGADA = @MotivoDenegada\r\n" +
                                               "WHERE PEDIDO = @Pedido and CODIGO_FILIAL = @CodigoFilial and DATA_HORA_RE = @DataHoraRe \r\n" +
                                                "");
        }
        public static string LojaReConfirm()
        {
            return string.Format("UPDATE LJ_RE SET SITUACAO = @Situacao , LX_TIPO_PRE_VENDA = @LxTipoPreVenda,\r\n" +
                                 "                     SEQUENCIAL_PRE_VENDA = @SequenciaPreVenda, CRE = @Cre\r\n" +
                                               "WHERE PEDIDO = @Pedido and CODIGO_FILIAL = @CodigoFilial and DATA_HORA_RE = @DataHoraRe \r\n" +
                                                "");
        }

        #endregion

        #region "SELECTS"

        public static string ConsultaPedido()
        {
            return string.Format("SELECT   PEDIDO,\r\n" +
                                            "\t\t                                                CODIGO_FILIAL_ORIGEM,\r\n" +
                                            "\t\t                                                LX_TIPO_PRE_VENDA,\r\n" +
                                            "\t\t                                                ISNULL(SEQUENCIAL_PRE_VENDA, '') as SEQUENCIAL_PRE_VENDA,\r\n" +
                                            "                                                        ISNULL(CCF_VENDA,0) AS CCF_VENDA,\r\n" +
                                            "                                                        ISNULL(ID_EQUIPAMENTO_DAV,'') AS ID_EQUIPAMENTO_DAV,\r\n" +
                                            "\t\t                                                ISNULL(VALOR_TOTAL, 0) AS VALOR_TOTAL,\r\n" +
                                            "\t\t                                                ISNULL(DESCONTO,0) AS DESCONTO,\r\n" +
                                            "\t\t                                                ISNULL(FRETE,0) AS FRETE,\r\n" +
                                            "\t\t                                                ISNULL(OUTRAS_DESPESAS,0) AS OUTRAS_DESPESAS,\r\n" +
                                            "                                                        TIPO_PEDIDO,\r\n" +
                                            "\t\t                                                LX_TIPO_PRE_VENDA,\r\n" +
                                            "\t\t                                                LOJA_PEDIDO.CODIGO_CLIENTE,\r\n" +
                                            "\t\t                                                ISNULL(CV.CODIGO_CLIENTE, '') AS CODIGO_CLIENTE_VAREJO\r\n" +
                                            "                                                FROM LOJA_PEDIDO (NOLOCK)\r\n" +
                                            "\t\t\t\t\t\t\t\t\t\t\t\tLEFT JOIN CLIENTES_VAREJO CV (NOLOCK) ON CV.CODIGO_CLIENTE = LOJA_PEDIDO.CODIGO_CLIENTE\r\n" +
                                            "\t\t                                                WHERE CODIGO_FILIAL_ORIGEM = @codigoFilial AND\r\n" +
                                            "\t\t\t                                                  PEDIDO = @pedido \r\n" +
                                            "");
        }

        public static string GetProductOrder()
        {
            return string.Format("SELECT   ISNULL(LPP.QTDE, 0) AS QTDE,\r\n" +
                                            "\t\t                                                ISNULL(LPP.PRECO_LIQUIDO, 0) AS PRECO_LIQUIDO,\r\n" +
                                            "                                                        ISNULL(LPP.CODIGO_BARRA,'') AS CODIGO_BARRA,\r\n" +
                                            "\t\t                                                ISNULL(LPP.OUTRAS_DESPESAS, 0) AS OUTRAS_DESPESAS,\r\n" +
                                            "                                                        ISNULL(LPP.DESCONTO_ITEM, 0) AS DESCONTO_ITEM,\r\n" +
                                            "                                                        ISNULL(LPP.DESCR_PRODUTO,'') AS DESCR_PRODUTO,\r\n" +
                                            "\t\t                                                ISNULL(LPP.UNIDADE,'') AS UNIDADE,\r\n" +
                                            "                                                        ISNULL(LPP.SITUACAO_TRIBUTARIA,'') AS SITUACAO_TRIBUTARIA\r\n" +
                                            "\t\t                                                FROM LOJA_PEDIDO_PRODUTO AS LPP (NOLOCK)\r\n" +
                                            "                                                        JOIN LOJA_PEDIDO AS LP (NOLOCK)\r\n" +
                                            "\t\t                                                ON LP.PEDIDO = LPP.PEDIDO\r\n" +
                                            "                                                        AND LP.CODIGO_FILIAL_ORIGEM = LPP.CODIGO_FILIAL_ORIGEM\r\n" +
                                            "                                                        WHERE LP.PEDIDO = @pedido\r\n" +
                                            "\t\t                                                AND   LP.CODIGO_FILIAL_ORIGEM = @codigoFilial  AND LP.CANCELADO = 0\r\n" +
                                            "");
        }

        public static string GetNextPreSale(string sequenceKey)
        {
            return string.Format(" SELECT\r\n" +
                                            "RIGHT(REPLICATE('0', 10) +\r\n" +
                                            "CONVERT(VARCHAR, CONVERT(INT, ISNULL(\r\n" +
                                                "CASE WHEN ISNUMERIC({0}) = 1\r\n" +
                                            "THEN {0}\r\n" +
                                                "ELSE\r\n" +
                                            "(SELECT MAX(SEQUENCIAL_PRE_VENDA)\r\n" +
                                                "FROM LOJA_PEDIDO    \r\n" +
                                            "WHERE CODIGO_FILIAL_ORIGEM = @codigoFilial AND\r\n" +
                                                "LX_TIPO_PRE_VENDA = @lxTipoPreVenda)\r\n" +
                                                "END, '0')) + 1), 10) AS NEW_SEQUENCE\r\n" +
                                            "FROM LOJAS_VAREJO(NOLOCK) \r\n" +
                                                "WHERE CODIGO_FILIAL = @codigoFilial", sequenceKey);
        }

        public static string LojaPedidoExists()
        {
            return string.Format("SELECT 	1 \r\n" +
                                                 "\t\t                                        FROM LOJA_PEDIDO \r\n" +
                                                 "\t                                        WHERE CODIGO_FILIAL_ORIGEM = @codigoFilial\r\n" +
                                                 "\t\t                                        AND SEQUENCIAL_PRE_VENDA = @sequence \r\n" +
                                                "                                                AND LX_TIPO_PRE_VENDA = @lxTipoPreVenda");
        }

        public static string GetNextCre()
        {
            return string.Format(" SELECT ISNULL(SEQUENCIA_RE, 0) + 1 AS LAST_REQUEST\r\n" +
                                                "                                                FROM \r\n" +
                                                "                                                LOJAS_VAREJO (NOLOCK) WHERE CODIGO_FILIAL = @codigoFilial");
        }

        public static string ConsultaPedidoCre()
        {
            return string.Format("SELECT 1 FROM LOJA_PEDIDO \r\n" +
                                                "                                                WHERE CODIGO_FILIAL_ORIGEM = @codigoFilial \r\n" +
                                                "                                                AND CRE = @cre");
        }

        public static string NextCre()
        {
            return string.Format("SELECT TOP 1 ISNULL(LPALL.CAMPO1,0) + 1 AS NEXT_REQUEST \r\n" +
                                                "                                                FROM (\r\n" +
                                                "                                                        SELECT  LP1.CRE AS CAMPO1, \r\n" +
                                                "                                                                LP2.CRE AS CAMPO2 \r\n" +
                                                "                                                            FROM LOJA_PEDIDO \r\n" +
                                                "                                                                LP1 LEFT  JOIN LOJA_PEDIDO LP2\r\n" +
                                                "                                                                ON LP1.CODIGO_FILIAL_ORIGEM = LP2.CODIGO_FILIAL_ORIGEM \r\n" +
                                                "                                                                AND LP1.CRE = LP2.CRE - 1 \r\n" +
                                                "                                                                WHERE LP1.CODIGO_FILIAL_ORIGEM = @codigoFilial ) LPALL \r\n" +
                                                "                                                            WHERE LPALL.CAMPO2 IS NULL ORDER BY LPALL.CAMPO1 DESC");
        }



        #endregion

        #region "UPDATES"

        public static string ConfirmStoreOrder()
        {
            return string.Format("UPDATE LOJA_PEDIDO SET SEQUENCIAL_PRE_VENDA = @SequenciaPreVenda, CRE = @Cre\r\n" +
                                               "WHERE PEDIDO = @Pedido and CODIGO_FILIAL_ORIGEM = @CodigoFilial\r\n" +
                                                "");
        }

        public static string ConfirmSequences(string sequenceKey)
        {
            return string.Format("UPDATE LOJAS_VAREJO WITH (UPDLOCK) \r\n" +
                                                "                                                SET {0} = @sequence , SEQUENCIA_PEDIDO = @pedido, SEQUENCIA_RE = @cre \r\n" +
                                                "                                                WHERE CODIGO_FILIAL = @codigoFilial", sequenceKey);
        }

        public static string UpdateLxHashLojasVarejo(string md5)
        {
            return string.Format("UPDATE LOJAS_VAREJO SET LX_HASH =  HASHBYTES('MD5', {0} + \r\n" +
				"\t\t\t\t\t                CODIGO_FILIAL + \r\n" +
                "\t\t\t\t\t                SEQUENCIA_PRE_VENDA + \t\t\t\t\t \r\n" +
				"\t\t\t\t\t                SEQUENCIA_DAV + \r\n" +
				"\t\t\t\t\t                CAST(SEQUENCIA_RE AS VARCHAR)) \r\n" +
				"\t\t                            FROM LOJAS_VAREJO \r\n" +
				"\t\t\t\t                    WHERE CODIGO_FILIAL = @codigoFilial", md5);
        }

        public static string UpdateLxHashPedido(string md5)
        {
            return string.Format("UPDATE A set LX_HASH =  HASHBYTES('MD5', {0} + \r\n" +
				"\t\t\t                                    A.CODIGO_FILIAL_ORIGEM + \r\n" +
				"                                                CAST(A.PEDIDO AS VARCHAR) + \r\n" +                            
                "                                                ISNULL(A.CNPJ_ESTABELECIMENTO,'') + \r\n" +
                "                                                ISNULL(A.ID_EQUIPAMENTO_DAV,'') +\r\n" +
				"\t\t\t                                    ISNULL(A.MF_ADICIONAL,'') + \r\n" +
                "                                                A.TIPO_ECF + ISNULL(A.MARCA,'') + \r\n" +
                "                                                ISNULL(A.MODELO,'') + \r\n" +
                "                                                CAST(ISNULL(A.COO_DAV,0) AS VARCHAR) +\r\n" +
				"\t\t\t                                    ISNULL(A.SEQUENCIAL_PRE_VENDA,'') +\r\n" +
                "                                                CONVERT(VARCHAR,ISNULL(A.DATA,0),126) + \r\n" +
                "                                                ISNULL(A.TITULO_DAV,'') + \r\n" +
                "                                                CAST(ISNULL(A.VALOR_TOTAL,0) AS VARCHAR) +\r\n" +
				"\t\t\t                                    CAST(ISNULL(A.DESCONTO,0) AS VARCHAR) + \r\n" +
                "                                                CAST(ISNULL(A.COO_VENDA, 0) AS VARCHAR) + \r\n" +
                "                                                CAST(ISNULL(A.SEQ_ECF_CF_DAV,0) AS VARCHAR) + \r\n" +
                "                                                ISNULL(A.IDENTIFICACAO_CLIENTE,'') +\r\n" +
				"\t\t\t                                    ISNULL(A.CPF_CGC_ECF,''))\r\n" +
				"\t\t                                            FROM\r\n" +
				"\t\t\t                                    LOJA_PEDIDO A \r\n" +
				"\t\t                                            WHERE \r\n" +
				"\t\t\t                                    A.CODIGO_FILIAL_ORIGEM = @codigoFilial AND \r\n" +
                                                "A.PEDIDO = @pedido", md5);
        }

        public static string UpdateLxHashPedidoProduto(string md5)
        {
            return string.Format("UPDATE  LOJA_PEDIDO_PRODUTO set LX_HASH =  HASHBYTES('MD5',{0} +\r\n" +

			"\t\t            CODIGO_FILIAL_ORIGEM +\r\n" +
			"\t\t            CAST(PEDIDO AS VARCHAR) +\r\n" +
			"\t\t            CAST(ITEM AS VARCHAR) +\r\n" +
			"\t\t            CONVERT(VARCHAR, ISNULL(DATA_INCLUSAO, 0), 126) +\r\n" +
			"\t\t            CODIGO_BARRA +\r\n" +
			"\t\t            ISNULL(DESCR_PRODUTO,'') +\r\n" +
			"\t\t            CAST(ISNULL(QTDE, 0) AS VARCHAR) +\r\n" +
			"\t\t            ISNULL(UNIDADE, '') +\r\n" +
			"\t\t            CAST(ISNULL(PRECO_LIQUIDO, 0) AS VARCHAR) +\r\n" +
			"\t\t            CAST(ISNULL(DESCONTO_ITEM, 0) AS VARCHAR) +\r\n" +
			"\t\t            ISNULL(SITUACAO_TRIBUTARIA, '') +\r\n" +
			"\t\t            CAST(ISNULL(ALIQUOTA, 0) AS VARCHAR) +\r\n" +
			"\t\t            CAST(CANCELADO AS VARCHAR) +\r\n" +
			"\t\t            CAST(ISNULL(DECIMAIS_QTDE, 0) AS VARCHAR) +\r\n" +
			"\t\t            CAST(ISNULL(DECIMAIS_PREC_UNIT, 2) AS VARCHAR))\r\n" +
			"            WHERE  \r\n" +
			"\t            PEDIDO = @pedido \r\n" +
			"\t            and CODIGO_FILIAL_ORIGEM = @codigoFilial", md5);
        }

        #endregion

        #region

        public static string LjReSale()
        {
            return string.Format("SELECT 1 FROM LJ_RE \r\n" +
                "                                        WHERE \r\n" +
                "                                    PEDIDO = @pedido AND\r\n" +
                "                                    CODIGO_FILIAL = @codigoFilial AND\r\n" +
                "                                    ID_EQUIPAMENTO IS NOT NULL\r\n" +
                "                                 ");
        }
        #endregion
    }
}
