-- Stand-in do SQL Server (stubs/SqlServer): banco da loja no PostgreSQL.
-- Parte deste banco: os objetos que Beltaro.Processar.Notas lê e chama (notas fiscais da loja, arquivos EDI,
-- retornos da SEFAZ, log, a view de parâmetros da loja e do terminal e os procedimentos LX_*).
-- Convenções: esquema dbo, nomes em minúsculas sem aspas; procedimentos T-SQL são funções do dbo cujos
-- parâmetros são os nomes T-SQL sem @ em minúsculas; BIT -> dbo.bit.
--
-- LOJA_NOTA_FISCAL.STATUS_NFE:
--    1 aguardando retorno da SEFAZ (NF-e transmitida / NFC-e emitida pelo PDV)
--    3 rejeitada
--    5 autorizada
--   40 aguardando cancelamento (o PDV pediu o cancelamento: LJ_LX_ID_ACAO_PDV = 'C')
--   45 cancelamento rejeitado (a nota segue autorizada)
--   49 cancelada
--   50 aguardando inutilização (o PDV pediu a inutilização: LJ_LX_ID_ACAO_PDV = 'I')
--   55 inutilização rejeitada
--   59 inutilizada
--   70 denegada
-- LOJA_NOTA_FISCAL.LOG_STATUS_NFE: 0 a venda da nota ainda não foi tratada, 1 a venda foi cancelada (LX_CANCEL_INVOICE).
-- LJ_LX_ID_ACAO_PDV (o que o PDV fez com a NFC-e): A autorizada, R rejeitada, C cancelar, I inutilizar.
-- Pendentes (LX_CONSULTA_NFS_PENDENTES): STATUS_NFE 1, 40 ou 50, emitidas nos últimos @diasPendencias dias.
SET search_path = dbo, public;

-- Notas fiscais da loja: NF-e (NUMERO_MODELO_FISCAL 55) e NFC-e (65).
CREATE TABLE dbo.loja_nota_fiscal (
    codigo_filial               varchar(6)    NOT NULL,
    nf_numero                   varchar(15)   NOT NULL,
    serie_nf                    varchar(6)    NOT NULL,
    numero_modelo_fiscal        varchar(2)    NOT NULL,
    emissao                     timestamp     NOT NULL DEFAULT localtimestamp,
    valor_total                 numeric(14,2) NULL,
    chave_nfe                   varchar(44)   NULL,
    email_nfe                   varchar(100)  NULL,
    status_nfe                  integer       NOT NULL DEFAULT 1,
    log_status_nfe              integer       NOT NULL DEFAULT 0,
    lj_lx_id_acao_pdv           varchar(3)    NULL,
    protocolo_autorizacao_nfe   varchar(15)   NULL,
    data_autorizacao_nfe        timestamp     NULL,
    protocolo_cancelamento_nfe  varchar(15)   NULL,
    data_cancelamento_nfe       timestamp     NULL,
    motivo_cancelamento_nfe     varchar(255)  NULL,
    nota_cancelada              dbo.bit       NOT NULL DEFAULT 0,
    xml_retorno                 text          NULL,
    CONSTRAINT pk_loja_nota_fiscal PRIMARY KEY (codigo_filial, nf_numero, serie_nf)
);
CREATE INDEX ix_loja_nota_fiscal_chave ON dbo.loja_nota_fiscal (chave_nfe);

-- Vendas da loja, ligadas à nota que as acobertou; LX_CANCEL_INVOICE as cancela.
CREATE TABLE dbo.loja_venda (
    codigo_filial      varchar(6)    NOT NULL,
    ticket             varchar(8)    NOT NULL,
    data_venda         date          NOT NULL,
    nf_numero          varchar(15)   NULL,
    serie_nf           varchar(6)    NULL,
    valor_total        numeric(14,2) NULL,
    venda_cancelada    dbo.bit       NOT NULL DEFAULT 0,
    data_cancelamento  date          NULL,
    CONSTRAINT pk_loja_venda PRIMARY KEY (codigo_filial, ticket, data_venda)
);

-- Arquivos EDI das notas transmitidas (uma linha por chave), com o último cStat recebido na consulta.
CREATE TABLE dbo.lj_edi_arquivo (
    chave_nfe                varchar(44)  NOT NULL,
    codigo_filial            varchar(6)   NOT NULL,
    nf_numero                varchar(15)  NOT NULL,
    serie_nf                 varchar(6)   NOT NULL,
    ult_status_ret_consulta  varchar(3)   NULL,
    data_ult_ret_consulta    timestamp    NULL,
    CONSTRAINT pk_lj_edi_arquivo PRIMARY KEY (chave_nfe)
);

-- Retornos da SEFAZ processados por LX_PROC_RETORNO_SEFAZ_NFE (TIPO_MSG 2: com nfeProc, 3: sem nfeProc).
CREATE TABLE dbo.lj_nfe_retorno_sefaz (
    id                  serial        NOT NULL,
    chave_nfe           varchar(44)   NOT NULL,
    tipo_msg            varchar(1)    NOT NULL,
    cstat               varchar(3)    NULL,
    xmotivo             varchar(255)  NULL,
    nprot               varchar(15)   NULL,
    xml_retorno         text          NULL,
    data_processamento  timestamp     NOT NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lj_nfe_retorno_sefaz PRIMARY KEY (id)
);

-- Log do processamento das notas (LogRepositorio.GravarLog).
CREATE TABLE dbo.loja_nota_fiscal_log (
    id                serial        NOT NULL,
    data_log          timestamp     NOT NULL DEFAULT localtimestamp,
    procedure_gravar  varchar(60)   NULL,
    errmsg            varchar(1000) NULL,
    msg_retorno       text          NULL,
    chave_nfe         varchar(44)   NULL,
    codigo_filial     varchar(6)    NULL,
    nf_numero         varchar(15)   NULL,
    serie_nf          varchar(6)    NULL,
    cod_layout        varchar(4)    NULL,
    guid_venda_sat    varchar(50)   NULL,
    CONSTRAINT pk_loja_nota_fiscal_log PRIMARY KEY (id)
);

-- Parâmetros por loja e terminal: o valor do terminal, senão o da loja, senão o geral.
-- Os parâmetros são os cadastrados em PARAMETROS; os terminais da loja, os que têm linhas em PARAMETROS_LOJA_TERMINAL.
CREATE VIEW dbo.w_parametros_loja_terminal AS
SELECT t.codigo_filial, t.terminal, p.parametro,
       COALESCE(pt.valor_atual, pl.valor_atual, p.valor_atual) AS valor_atual
  FROM (SELECT DISTINCT codigo_filial, terminal FROM dbo.parametros_loja_terminal) t
  JOIN dbo.lojas_varejo l ON l.codigo_filial = t.codigo_filial
 CROSS JOIN dbo.parametros p
  LEFT JOIN dbo.parametros_loja pl ON pl.codigo_filial = t.codigo_filial AND pl.parametro = p.parametro
  LEFT JOIN dbo.parametros_loja_terminal pt ON pt.codigo_filial = t.codigo_filial AND pt.terminal = t.terminal AND pt.parametro = p.parametro;

-- LX_CONSULTA_NFS_PENDENTES @Codigo_filial, @diasPendencias: notas da loja à espera de retorno, cancelamento ou
-- inutilização (STATUS_NFE 1, 40, 50), emitidas nos últimos @diasPendencias dias, com as colunas de NotaDTO.
CREATE FUNCTION dbo.lx_consulta_nfs_pendentes(codigo_filial varchar, diaspendencias integer)
RETURNS TABLE (codigo_filial varchar, filial varchar, nf_numero varchar, serie_nf varchar, ult_status_ret_consulta varchar,
               email_nfe varchar, numero_modelo_fiscal varchar, chave_nfe varchar, url_envio varchar, lj_lx_id_acao_pdv varchar)
LANGUAGE sql AS $$
    SELECT n.codigo_filial, l.filial, n.nf_numero, n.serie_nf, e.ult_status_ret_consulta,
           n.email_nfe, n.numero_modelo_fiscal, n.chave_nfe, NULL::varchar, n.lj_lx_id_acao_pdv
      FROM dbo.loja_nota_fiscal n
      JOIN dbo.lojas_varejo l ON l.codigo_filial = n.codigo_filial
      LEFT JOIN dbo.lj_edi_arquivo e ON e.chave_nfe = n.chave_nfe
     WHERE n.codigo_filial = $1
       AND n.status_nfe IN (1, 40, 50)
       AND n.chave_nfe IS NOT NULL
       AND n.emissao >= current_date - $2
     ORDER BY n.emissao, n.nf_numero;
$$;

-- LX_PROC_RETORNO_SEFAZ_NFE @mensagem, @tipoMsg, @chaveNfe: guarda o retorno da SEFAZ (infProt do XML) e passa a
-- nota da chave a autorizada (cStat 100/150 com nfeProc), denegada (110/301/302/303) ou rejeitada (cStat >= 200).
-- Um retorno sem infProt não muda nada.
CREATE FUNCTION dbo.lx_proc_retorno_sefaz_nfe(mensagem text, tipomsg varchar, chavenfe varchar)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    doc xml := XMLPARSE(DOCUMENT regexp_replace(mensagem, '^\s*<\?xml[^>]*\?>', ''));
    v_cstat varchar := (xpath('//*[local-name()="infProt"]/*[local-name()="cStat"]/text()', doc))[1]::text;
    v_xmotivo varchar := (xpath('//*[local-name()="infProt"]/*[local-name()="xMotivo"]/text()', doc))[1]::text;
    v_nprot varchar := (xpath('//*[local-name()="infProt"]/*[local-name()="nProt"]/text()', doc))[1]::text;
    v_dhrecbto varchar := (xpath('//*[local-name()="infProt"]/*[local-name()="dhRecbto"]/text()', doc))[1]::text;
BEGIN
    IF v_cstat IS NULL THEN
        RETURN;
    END IF;
    INSERT INTO dbo.lj_nfe_retorno_sefaz (chave_nfe, tipo_msg, cstat, xmotivo, nprot, xml_retorno)
    VALUES (chavenfe, tipomsg, v_cstat, v_xmotivo, v_nprot, mensagem);
    IF tipomsg = '2' AND v_cstat IN ('100', '150') THEN
        UPDATE dbo.loja_nota_fiscal
           SET status_nfe = 5, protocolo_autorizacao_nfe = v_nprot, data_autorizacao_nfe = left(v_dhrecbto, 19)::timestamp
         WHERE chave_nfe = chavenfe;
    ELSIF v_cstat IN ('110', '301', '302', '303') THEN
        UPDATE dbo.loja_nota_fiscal SET status_nfe = 70 WHERE chave_nfe = chavenfe;
    ELSIF v_cstat ~ '^\d+$' AND v_cstat::integer >= 200 THEN
        UPDATE dbo.loja_nota_fiscal SET status_nfe = 3 WHERE chave_nfe = chavenfe;
    END IF;
END;
$$;

-- LX_CANCEL_INVOICE @codigoFilial, @nfNumero, @serieNf, @data (yyyyMMdd): cancela a venda da nota cancelada,
-- inutilizada ou denegada (STATUS_NFE 49, 59, 70) ainda não tratada (LOG_STATUS_NFE 0) e marca a nota como tratada.
CREATE FUNCTION dbo.lx_cancel_invoice(codigofilial varchar, nfnumero varchar, serienf varchar, data varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.loja_nota_fiscal SET log_status_nfe = 1
     WHERE codigo_filial = codigofilial AND nf_numero = nfnumero AND serie_nf = serienf
       AND status_nfe IN (49, 59, 70) AND log_status_nfe = 0;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'LX_CANCEL_INVOICE: a nota % série % da filial % não está cancelada, inutilizada ou denegada com a venda por tratar',
            nfnumero, serienf, codigofilial;
    END IF;
    UPDATE dbo.loja_venda SET venda_cancelada = 1, data_cancelamento = to_date(data, 'YYYYMMDD')
     WHERE codigo_filial = codigofilial AND nf_numero = nfnumero AND serie_nf = serienf;
END;
$$;
