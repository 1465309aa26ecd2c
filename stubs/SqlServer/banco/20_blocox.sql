-- Stand-in do SQL Server (stubs/SqlServer): banco da loja no PostgreSQL.
-- Parte deste banco: Bloco X do PAF-ECF (Santa Catarina). Tabelas de configuração, de controle
-- dos arquivos (Redução Z = RZ, Estoque Mensal = EM), dos XML, do log e dos certificados; as
-- fontes fiscais (LOJA_CONTROLE_FISCAL, LOJA_IMPRESSORAS_FISCAIS) e de estoque (PRODUTOS,
-- ESTOQUE_PRODUTOS); e as funções e procedimentos que o código do Bloco X chama
-- (Beltaro.BlocoX e Beltaro.BlocoX.Transmissao.PriviNia). Depende de 00_base.sql e 10_comum.sql.
--
-- Procedimento T-SQL = função em dbo (EXEC DBO.P a, b => SELECT * FROM dbo.p(a, b)).
-- Erros que o código reconhece (Main.GerarUmXML):
--   '@LXNAOGERA ...'  nada a gerar (o arquivo fica com SITUACAO 999 e é ignorado);
--   '@LXDATAERR ...'  dados inconsistentes (o arquivo fica com SITUACAO 5).
--
-- Situações de LJ_BLOCOX_CONTROLE_GERA_XML.SITUACAO:
--   0/1 a gerar; 2 XML gerado; 3 XML assinado; 4 transmitido, aguardando a SEFAZ;
--   5 erro (geração ou rejeição); 6 aceito pela SEFAZ; 999 nada a gerar.
--   Um arquivo está pendente enquanto SITUACAO < 6 (999 nunca é pendente).
SET search_path = dbo, public;

------------------------------------------------------------------------------------------------
-- Configuração
------------------------------------------------------------------------------------------------

-- Endereços do serviço de recepção do Bloco X por UF (UF do estabelecimento, CADASTRO_CLI_FOR.UF).
CREATE TABLE dbo.lx_config_blocox (
    uf                       varchar(2)    NOT NULL,
    url_envio                varchar(255)  NOT NULL,
    url_consulta             varchar(255)  NOT NULL,
    inativo                  dbo.bit       NOT NULL DEFAULT 0,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lx_config_blocox PRIMARY KEY (uf)
);

-- Mensagens e regras do Bloco X por UF e tipo de arquivo ('RZ' ou 'EM'):
--   TIPO 1: mensagem de sucesso na transmissão (MENSAGEM; marcadores <rzdata>, <rzcro>, <crz>
--           para RZ e <emperiodo> para EM; "\n" quebra a linha);
--   TIPO 2: regras de pendência: a partir de QTDE arquivos pendentes vale a regra de maior QTDE
--           alcançada; ACAO 1 = exibir MENSAGEM, ACAO 2 = exibir e bloquear o PAF-ECF
--           (marcador <qtde>); CONTEXTO = contexto de exibição (0 todos, 1 RZ, 2 EM);
--   TIPO 3: dias sem pendência (QTDE): arquivos mais novos que isso não contam como pendentes.
CREATE TABLE dbo.lx_config_blocox_mensagem (
    uf                       varchar(2)    NOT NULL,
    tipo                     integer       NOT NULL,
    tipo_arquivo             varchar(2)    NOT NULL,
    qtde                     integer       NOT NULL DEFAULT 0,
    contexto                 integer       NOT NULL DEFAULT 0,
    acao                     integer       NOT NULL DEFAULT 0,
    mensagem                 varchar(1000) NULL,
    inativo                  dbo.bit       NOT NULL DEFAULT 0,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lx_config_blocox_mensagem PRIMARY KEY (uf, tipo, tipo_arquivo, qtde),
    CONSTRAINT ck_lx_config_blocox_mensagem_tipo CHECK (tipo IN (1, 2, 3)),
    CONSTRAINT ck_lx_config_blocox_mensagem_arq CHECK (tipo_arquivo IN ('RZ', 'EM')),
    CONSTRAINT ck_lx_config_blocox_mensagem_acao CHECK (acao IN (0, 1, 2))
);

------------------------------------------------------------------------------------------------
-- Controle dos arquivos, XML, log e certificados
------------------------------------------------------------------------------------------------

-- Um registro por arquivo do Bloco X da loja; ID_BLOCOX é numerado por loja (MAX + 1).
-- RZ: ID_EQUIPAMENTO, CRO, CRZ e DATA_MES (data fiscal da redução).
-- EM: DATA_MES é a data de referência do estoque (o último dia do mês, quando criado aqui).
CREATE TABLE dbo.lj_blocox_controle_gera_xml (
    id_blocox                integer       NOT NULL,
    codigo_filial            varchar(6)    NOT NULL,
    tipo_arquivo             varchar(2)    NOT NULL,
    id_equipamento           varchar(30)   NULL,
    cro                      integer       NULL,
    crz                      integer       NULL,
    data_mes                 timestamp     NOT NULL,
    situacao                 integer       NOT NULL DEFAULT 1,
    cod_ret_sefaz            integer       NULL,
    cod_msg_ret_sefaz        varchar(100)  NULL,
    msg_ret_sefaz            text          NULL,
    recibo                   varchar(100)  NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lj_blocox_controle_gera_xml PRIMARY KEY (id_blocox, codigo_filial),
    CONSTRAINT ck_lj_blocox_controle_gera_xml_tipo CHECK (tipo_arquivo IN ('RZ', 'EM'))
);
CREATE INDEX ix_lj_blocox_controle_gera_xml_arquivo
    ON dbo.lj_blocox_controle_gera_xml (codigo_filial, tipo_arquivo, data_mes);
CREATE INDEX ix_lj_blocox_controle_gera_xml_situacao
    ON dbo.lj_blocox_controle_gera_xml (codigo_filial, situacao);

-- XML de cada arquivo (gerado, depois assinado) e o recibo da SEFAZ.
CREATE TABLE dbo.lj_blocox_xml (
    id_blocox                integer       NOT NULL,
    codigo_filial            varchar(6)    NOT NULL,
    xml_arquivo              text          NULL,
    xml_recibo               text          NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lj_blocox_xml PRIMARY KEY (id_blocox, codigo_filial),
    CONSTRAINT fk_lj_blocox_xml_controle FOREIGN KEY (id_blocox, codigo_filial)
        REFERENCES dbo.lj_blocox_controle_gera_xml (id_blocox, codigo_filial) ON DELETE CASCADE
);

-- Log de envio e retorno (COD_OCORRENCIA = Log.Ocorrencia do código).
CREATE TABLE dbo.lj_blocox_log_envio_retorno (
    id_log_blocox            integer       GENERATED BY DEFAULT AS IDENTITY,
    id_blocox                integer       NOT NULL,
    codigo_filial            varchar(6)    NOT NULL,
    cod_ocorrencia           integer       NOT NULL,
    data_hora                timestamp     NOT NULL DEFAULT localtimestamp,
    descricao                text          NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lj_blocox_log_envio_retorno PRIMARY KEY (id_log_blocox)
);
CREATE INDEX ix_lj_blocox_log_envio_retorno_arquivo
    ON dbo.lj_blocox_log_envio_retorno (codigo_filial, id_blocox);

-- Certificados digitais (cadeia cifrada pela chave do fabricante) por loja.
-- ISSUER, SERIALNUMBER, SUBJECT e SEQUENCIAL atendem às consultas da transmissão do Bloco X (QueriesRepository).
CREATE TABLE dbo.blocox_certificado_digital (
    id                       integer       GENERATED BY DEFAULT AS IDENTITY,
    codigo_filial            varchar(6)    NULL,
    certificado              text          NULL,
    data_ini_validade        timestamp     NULL,
    data_fim_validade        timestamp     NULL,
    inativo                  dbo.bit       NOT NULL DEFAULT 0,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    issuer                   varchar(500)  NULL,
    serialnumber             varchar(100)  NULL,
    subject                  varchar(500)  NULL,
    sequencial               integer       GENERATED ALWAYS AS (id) STORED,
    CONSTRAINT pk_blocox_certificado_digital PRIMARY KEY (id)
);
CREATE INDEX ix_blocox_certificado_digital_filial
    ON dbo.blocox_certificado_digital (codigo_filial, inativo, data_fim_validade);

------------------------------------------------------------------------------------------------
-- Fontes fiscais e de estoque
------------------------------------------------------------------------------------------------

-- Impressoras fiscais (ECF) da loja. ID_EQUIPAMENTO identifica o ECF no Bloco X.
CREATE TABLE dbo.loja_impressoras_fiscais (
    codigo_filial            varchar(6)    NOT NULL,
    id_impressora            smallint      NOT NULL,
    numero_de_serie          varchar(20)   NULL,
    impressora               varchar(25)   NULL,
    terminal                 varchar(3)    NULL,
    modelo                   varchar(20)   NULL,
    firmware                 varchar(10)   NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    venda_bruta_atual        varchar(20)   NULL,
    lx_status_impressora     bytea         NULL,
    id_equipamento           varchar(30)   NULL,
    lx_hash                  bytea         NULL,
    mf_adicional             varchar(1)    NULL,
    tipo_ecf                 varchar(7)    NULL,
    marca                    varchar(20)   NULL,
    data_hora_sb             timestamp     NULL,
    ecf                      smallint      NULL,
    cnpj_estabelecimento     varchar(19)   NULL,
    ie_estabelecimento       varchar(19)   NULL,
    credenciamento_uf        varchar(20)   NULL,
    CONSTRAINT pk_loja_impressoras_fiscais PRIMARY KEY (codigo_filial, id_impressora)
);
CREATE INDEX ix_loja_impressoras_fiscais_equip
    ON dbo.loja_impressoras_fiscais (codigo_filial, id_equipamento);

-- Uma linha por Redução Z: CRZ = QTDE_REDUCOES_Z, CRO = CONTADOR_REINICIO_OPERACAO,
-- COO inicial/final = CF_INICIAL/CF_FINAL, GT inicial/final, totalizadores do dia.
CREATE TABLE dbo.loja_controle_fiscal (
    codigo_filial               varchar(6)     NOT NULL,
    terminal                    varchar(3)     NOT NULL,
    data_fiscal                 timestamp      NOT NULL,
    filial                      varchar(25)    NULL,
    id_equipamento              varchar(30)    NULL,
    ecf                         integer        NULL,
    gt_inicial                  numeric(18,2)  NULL,
    data_sistema                timestamp      NULL,
    gt_final                    numeric(18,2)  NULL,
    cf_inicial                  integer        NULL,
    cf_final                    integer        NULL,
    qtde_reducoes_z             integer        NOT NULL,
    total_bruto                 numeric(14,2)  NULL DEFAULT 0,
    total_cancelado             numeric(14,2)  NULL DEFAULT 0,
    total_desconto              numeric(14,2)  NULL DEFAULT 0,
    total_isento                numeric(14,2)  NULL DEFAULT 0,
    total_nao_tributavel        numeric(14,2)  NULL DEFAULT 0,
    total_substituicao          numeric(14,2)  NULL DEFAULT 0,
    total_acrescimo             numeric(14,2)  NULL DEFAULT 0,
    origem_movimento            dbo.tinyint    NULL,
    data_para_transferencia     timestamp      NULL DEFAULT localtimestamp,
    contador_reinicio_operacao  integer        NOT NULL,
    serie_nf                    varchar(6)     NULL,
    data_hora_reducao_z         timestamp      NULL,
    total_opnf                  numeric(14,2)  NULL DEFAULT 0,
    lx_hash                     bytea          NULL,
    lx_status_cfiscal           dbo.tinyint    NULL,
    modelo                      varchar(20)    NULL,
    total_cancelado_issqn       numeric(14,2)  NULL DEFAULT 0,
    total_desconto_issqn        numeric(14,2)  NULL DEFAULT 0,
    total_acrescimo_issqn       numeric(14,2)  NULL DEFAULT 0,
    mf_adicional                varchar(1)     NULL,
    numero_usuario              dbo.tinyint    NULL,
    rateia_desconto_issqn       varchar(1)     NULL,
    CONSTRAINT pk_loja_controle_fiscal PRIMARY KEY (codigo_filial, terminal, data_fiscal),
    CONSTRAINT uq_loja_controle_fiscal_rz
        UNIQUE (codigo_filial, id_equipamento, contador_reinicio_operacao, qtde_reducoes_z)
);

-- Produtos (código, descrição e unidade) e posições de estoque por loja e data.
-- O estoque de um mês é, por produto, a última posição até o fim do mês (quantidade <> 0).
CREATE TABLE dbo.produtos (
    produto                  varchar(20)   NOT NULL,
    desc_produto             varchar(120)  NOT NULL,
    unidade                  varchar(6)    NOT NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_produtos PRIMARY KEY (produto)
);

CREATE TABLE dbo.estoque_produtos (
    codigo_filial            varchar(6)     NOT NULL,
    produto                  varchar(20)    NOT NULL,
    data_estoque             timestamp      NOT NULL,
    qtde_estoque             numeric(14,3)  NOT NULL,
    valor_unitario           numeric(14,2)  NOT NULL DEFAULT 0,
    data_para_transferencia  timestamp      NULL DEFAULT localtimestamp,
    CONSTRAINT pk_estoque_produtos PRIMARY KEY (codigo_filial, produto, data_estoque),
    CONSTRAINT fk_estoque_produtos_produto FOREIGN KEY (produto) REFERENCES dbo.produtos (produto)
);

------------------------------------------------------------------------------------------------
-- Funções auxiliares (internas deste script)
------------------------------------------------------------------------------------------------

-- Data 'yyyymmdd' (ou qualquer data que o PostgreSQL leia) -> date; inválida => @LXDATAERR.
CREATE FUNCTION dbo.fx_blocox_data(valor varchar)
RETURNS date
LANGUAGE plpgsql STABLE
AS $$
DECLARE
    v_txt varchar := btrim(coalesce(valor, ''));
BEGIN
    IF v_txt = '' THEN
        RETURN NULL;
    END IF;
    IF v_txt ~ '^[0-9]{8}$' THEN
        RETURN to_date(v_txt, 'YYYYMMDD');
    END IF;
    RETURN v_txt::timestamp::date;
EXCEPTION
    WHEN datetime_field_overflow OR invalid_datetime_format OR data_exception THEN
        RAISE EXCEPTION '@LXDATAERR Data inválida: "%".', v_txt;
END;
$$;

-- Só os dígitos (CNPJ, IE).
CREATE FUNCTION dbo.fx_blocox_digitos(valor varchar)
RETURNS varchar
LANGUAGE sql IMMUTABLE
AS $$ SELECT regexp_replace(coalesce($1, ''), '[^0-9]', '', 'g')::varchar $$;

-- Data e hora no formato xsd:dateTime.
CREATE FUNCTION dbo.fx_blocox_datahora(valor timestamp)
RETURNS varchar
LANGUAGE sql IMMUTABLE
AS $$ SELECT to_char($1, 'YYYY-MM-DD"T"HH24:MI:SS')::varchar $$;

-- Próximo ID_BLOCOX da loja. Serializa as criações da mesma loja até o fim da transação.
CREATE FUNCTION dbo.fx_blocox_proximo_id(codigo_filial varchar)
RETURNS integer
LANGUAGE plpgsql VOLATILE
AS $$
#variable_conflict use_column
DECLARE
    v_id integer;
BEGIN
    PERFORM pg_advisory_xact_lock(hashtext('dbo.lj_blocox_controle_gera_xml/' || $1));
    SELECT coalesce(max(c.id_blocox), 0) + 1 INTO v_id
      FROM dbo.lj_blocox_controle_gera_xml c
     WHERE c.codigo_filial = $1;
    RETURN v_id;
END;
$$;

-- Posição de estoque da loja numa data: por produto, a última posição até a data
-- (inclusive), só as de quantidade diferente de zero.
CREATE FUNCTION dbo.fx_blocox_posicao_estoque(codigo_filial varchar, data_posicao date)
RETURNS TABLE (produto varchar, desc_produto varchar, unidade varchar,
               qtde_estoque numeric, valor_unitario numeric, data_estoque timestamp)
LANGUAGE sql STABLE
AS $$
    SELECT u.produto, u.desc_produto, u.unidade, u.qtde_estoque, u.valor_unitario, u.data_estoque
      FROM (SELECT DISTINCT ON (e.produto)
                   e.produto::varchar       AS produto,
                   p.desc_produto::varchar  AS desc_produto,
                   p.unidade::varchar       AS unidade,
                   e.qtde_estoque::numeric  AS qtde_estoque,
                   e.valor_unitario::numeric AS valor_unitario,
                   e.data_estoque           AS data_estoque
              FROM dbo.estoque_produtos e
              JOIN dbo.produtos p ON p.produto = e.produto
             WHERE e.codigo_filial = $1
               AND e.data_estoque < ($2 + 1)
             ORDER BY e.produto, e.data_estoque DESC) u
     WHERE u.qtde_estoque <> 0
     ORDER BY u.produto
$$;

-- Estabelecimento da loja (LOJAS_VAREJO -> CADASTRO_CLI_FOR), validado para o Bloco X.
CREATE FUNCTION dbo.fx_blocox_estabelecimento(codigo_filial varchar)
RETURNS TABLE (filial varchar, cnpj varchar, ie varchar, razao_social varchar, uf varchar)
LANGUAGE plpgsql STABLE
AS $$
#variable_conflict use_column
DECLARE
    v_filial  varchar;
    v_achou   boolean;
    v_cnpj    varchar;
    v_ie      varchar;
    v_razao   varchar;
    v_uf      varchar;
BEGIN
    SELECT lv.filial, (c.nome_clifor IS NOT NULL),
           dbo.fx_blocox_digitos(c.cgc_cpf),
           upper(regexp_replace(coalesce(c.rg_ie, ''), '[^0-9A-Za-z]', '', 'g')),
           coalesce(nullif(btrim(c.razao_social), ''), lv.filial),
           upper(btrim(coalesce(c.uf, '')))
      INTO v_filial, v_achou, v_cnpj, v_ie, v_razao, v_uf
      FROM dbo.lojas_varejo lv
      LEFT JOIN dbo.cadastro_cli_for c ON c.nome_clifor = lv.filial
     WHERE lv.codigo_filial = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION '@LXDATAERR Loja % não cadastrada em LOJAS_VAREJO.', $1;
    END IF;
    IF NOT v_achou THEN
        RAISE EXCEPTION '@LXDATAERR Estabelecimento "%" da loja % não cadastrado em CADASTRO_CLI_FOR.', v_filial, $1;
    END IF;
    IF length(v_cnpj) <> 14 THEN
        RAISE EXCEPTION '@LXDATAERR Estabelecimento "%" da loja % sem CNPJ válido (CGC_CPF).', v_filial, $1;
    END IF;
    filial := v_filial; cnpj := v_cnpj; ie := v_ie; razao_social := v_razao; uf := v_uf;
    RETURN NEXT;
END;
$$;

------------------------------------------------------------------------------------------------
-- Funções e procedimentos chamados pelo código
------------------------------------------------------------------------------------------------

-- Grava o XML gerado em LJ_BLOCOX_XML (novo ou substituindo o anterior, sem recibo) e põe o
-- registro de controle em SITUACAO 2, sem retorno da SEFAZ nem recibo.
CREATE FUNCTION dbo.fx_blocox_gravar_xml(v_id integer, v_filial varchar, v_xml xml)
RETURNS void
LANGUAGE plpgsql VOLATILE
AS $$
BEGIN
    INSERT INTO dbo.lj_blocox_xml (id_blocox, codigo_filial, xml_arquivo, xml_recibo, data_para_transferencia)
    VALUES (v_id, v_filial, '<?xml version="1.0" encoding="UTF-8"?>' || v_xml::text, NULL, localtimestamp)
    ON CONFLICT (id_blocox, codigo_filial) DO UPDATE
       SET xml_arquivo = EXCLUDED.xml_arquivo,
           xml_recibo = NULL,
           data_para_transferencia = EXCLUDED.data_para_transferencia;

    UPDATE dbo.lj_blocox_controle_gera_xml c
       SET situacao = 2, cod_ret_sefaz = NULL, cod_msg_ret_sefaz = NULL, msg_ret_sefaz = NULL,
           recibo = NULL, data_para_transferencia = localtimestamp
     WHERE c.id_blocox = v_id AND c.codigo_filial = v_filial;
END;
$$;

-- DBO.FX_LJ_OBTER_ECNPJ_A1(@CodigoFilial): assunto do certificado A1 da loja, os parâmetros
-- ECNPJ_A1_1 + ECNPJ_A1_2 + ECNPJ_A1_3 de PARAMETROS_LOJA ('' quando não há).
CREATE FUNCTION dbo.fx_lj_obter_ecnpj_a1(codigo_filial varchar)
RETURNS varchar
LANGUAGE sql STABLE
AS $$
    SELECT (coalesce((SELECT pl.valor_atual FROM dbo.parametros_loja pl
                       WHERE pl.codigo_filial = $1 AND pl.parametro = 'ECNPJ_A1_1'), '')
         || coalesce((SELECT pl.valor_atual FROM dbo.parametros_loja pl
                       WHERE pl.codigo_filial = $1 AND pl.parametro = 'ECNPJ_A1_2'), '')
         || coalesce((SELECT pl.valor_atual FROM dbo.parametros_loja pl
                       WHERE pl.codigo_filial = $1 AND pl.parametro = 'ECNPJ_A1_3'), ''))::varchar
$$;

-- SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('SC', tipo, 'RZ'|'EM'):
-- as mensagens/regras ativas da UF (ver LX_CONFIG_BLOCOX_MENSAGEM), em ordem crescente de QTDE.
CREATE FUNCTION dbo.fx_lj_obter_config_blocox_mensagem(uf varchar, tipo integer, tipo_arquivo varchar)
RETURNS TABLE (qtde integer, contexto integer, acao integer, mensagem text)
LANGUAGE sql STABLE
AS $$
    SELECT m.qtde, m.contexto, m.acao, m.mensagem::text
      FROM dbo.lx_config_blocox_mensagem m
     WHERE m.uf = upper(btrim($1))
       AND m.tipo = $2
       AND m.tipo_arquivo = upper(btrim($3))
       AND m.inativo = 0
     ORDER BY m.qtde
$$;

-- Linha de pendência devolvida por FX_LJ_VERIFICAR_PENDENCIAS_BLOCOX e LX_LJ_VERIFICAR_BLOCOX
-- (tipo composto, e não RETURNS TABLE, porque TIPO_ARQUIVO e ID_EQUIPAMENTO também são nomes
-- de parâmetros).
CREATE TYPE dbo.tp_blocox_pendencia AS (
    qtde_pendencias_rz  integer,
    qtde_pendencias_em  integer,
    id_blocox           integer,
    tipo_arquivo        varchar,
    situacao            integer,
    data_mes            timestamp,
    id_equipamento      varchar,
    cro                 integer,
    crz                 integer,
    recibo              varchar
);

-- SELECT * FROM DBO.FX_LJ_VERIFICAR_PENDENCIAS_BLOCOX(filial, tipo, equipamento, diasRZ, diasEM, todos)
--   tipo: 0 (ou outro valor) = RZ e EM, 1 = só RZ, 2 = só EM;
--   equipamento: com todos_equipamentos = 0 e equipamento informado, só as RZ desse ECF;
--   dias_*_nao_pendencia: um arquivo pendente só conta em QTDE_PENDENCIAS_* quando
--     DATA_MES <= hoje - dias (com 0, todos contam); a lista traz todos os pendentes.
-- Uma linha por arquivo pendente (SITUACAO < 6), com as contagens repetidas; sem pendentes,
-- uma linha com as contagens e ID_BLOCOX = 0. A contagem de um tipo não verificado é -1.
CREATE FUNCTION dbo.fx_lj_verificar_pendencias_blocox(
    codigo_filial          varchar,
    tipo                   integer,
    id_equipamento         varchar,
    dias_rz_nao_pendencia  integer,
    dias_em_nao_pendencia  integer,
    todos_equipamentos     integer)
RETURNS SETOF dbo.tp_blocox_pendencia
LANGUAGE sql STABLE
AS $$
    WITH par AS (
        SELECT coalesce($2, 0) <> 2                                   AS ver_rz,
               coalesce($2, 0) <> 1                                   AS ver_em,
               coalesce(btrim($3), '')                                AS equip,
               coalesce($6, 0) = 1                                    AS todos,
               current_date - greatest(coalesce($4, 0), 0)            AS limite_rz,
               current_date - greatest(coalesce($5, 0), 0)            AS limite_em
    ),
    pend AS (
        SELECT c.*
          FROM dbo.lj_blocox_controle_gera_xml c, par
         WHERE c.codigo_filial = $1
           AND c.situacao < 6
           AND ((c.tipo_arquivo = 'RZ' AND par.ver_rz
                 AND (par.todos OR par.equip = '' OR c.id_equipamento = par.equip))
             OR (c.tipo_arquivo = 'EM' AND par.ver_em))
    ),
    qt AS (
        SELECT CASE WHEN par.ver_rz
                    THEN (SELECT count(*) FROM pend p
                           WHERE p.tipo_arquivo = 'RZ' AND p.data_mes::date <= par.limite_rz)::integer
                    ELSE -1 END AS qrz,
               CASE WHEN par.ver_em
                    THEN (SELECT count(*) FROM pend p
                           WHERE p.tipo_arquivo = 'EM' AND p.data_mes::date <= par.limite_em)::integer
                    ELSE -1 END AS qem
          FROM par
    )
    SELECT qt.qrz, qt.qem, l.id_blocox, l.tipo_arquivo, l.situacao, l.data_mes,
           l.id_equipamento, l.cro, l.crz, l.recibo
      FROM qt
      CROSS JOIN LATERAL (
            SELECT p.id_blocox, p.tipo_arquivo::varchar AS tipo_arquivo, p.situacao, p.data_mes,
                   coalesce(p.id_equipamento, '')::varchar AS id_equipamento,
                   coalesce(p.cro, 0) AS cro, coalesce(p.crz, 0) AS crz,
                   coalesce(p.recibo, '')::varchar AS recibo,
                   0 AS ordem_vazio,
                   p.data_mes AS ordem_data,
                   CASE p.tipo_arquivo WHEN 'RZ' THEN 0 ELSE 1 END AS ordem_tipo
              FROM pend p
            UNION ALL
            SELECT 0, ''::varchar, 0, NULL::timestamp, ''::varchar, 0, 0, ''::varchar,
                   1, NULL::timestamp, 0
             WHERE NOT EXISTS (SELECT 1 FROM pend)
      ) l
     ORDER BY l.ordem_vazio, l.ordem_data, l.ordem_tipo, l.id_equipamento, l.cro, l.crz, l.id_blocox
$$;

-- EXEC DBO.LX_LJ_VERIFICAR_BLOCOX 'filial', 'equipamento', 'yyyymmdd', criar, tipo, diasRZ, diasEM, todos
-- Com criar = 1, cria os registros de controle que faltam (desde data_inicio):
--   RZ: um por Redução Z da loja (LOJA_CONTROLE_FISCAL, do equipamento quando informado e
--       todos_equipamentos = 0) sem registro, com SITUACAO 1;
--   EM: um por mês fechado (anterior ao mês corrente) sem registro, com DATA_MES no último dia
--       do mês; SITUACAO 1 se a loja tem estoque nessa data, senão 999 (nada a gerar).
-- data_inicio vazia: desde o primeiro registro da loja em LOJA_CONTROLE_FISCAL/ESTOQUE_PRODUTOS.
-- tipo_arquivo: 1 = só RZ, 2 = só EM, qualquer outro = ambos. Devolve o mesmo que
-- FX_LJ_VERIFICAR_PENDENCIAS_BLOCOX.
CREATE FUNCTION dbo.lx_lj_verificar_blocox(
    codigo_filial       varchar,
    id_equipamento      varchar,
    data_inicio         varchar,
    criar               integer,
    tipo_arquivo        integer,
    dias_rz             integer,
    dias_em             integer,
    todos_equipamentos  integer)
RETURNS SETOF dbo.tp_blocox_pendencia
LANGUAGE plpgsql VOLATILE
AS $$
#variable_conflict use_column
DECLARE
    v_filial  varchar := btrim(coalesce($1, ''));
    v_equip   varchar := btrim(coalesce($2, ''));
    v_inicio  date    := dbo.fx_blocox_data($3);
    v_tipo    integer := CASE WHEN $5 IN (1, 2) THEN $5 ELSE 0 END;
    v_todos   boolean := coalesce($8, 0) = 1;
    v_id      integer;
    v_mes     date;
    v_fim     date;
BEGIN
    IF v_inicio IS NULL THEN
        -- sem data de início: desde o primeiro dado fiscal ou de estoque da loja
        SELECT least((SELECT min(f.data_fiscal) FROM dbo.loja_controle_fiscal f WHERE f.codigo_filial = v_filial),
                     (SELECT min(e.data_estoque) FROM dbo.estoque_produtos e WHERE e.codigo_filial = v_filial))::date
          INTO v_inicio;
    END IF;

    IF coalesce($4, 0) = 1 AND v_inicio IS NOT NULL THEN
        v_id := dbo.fx_blocox_proximo_id(v_filial) - 1;   -- também trava a numeração da loja

        IF v_tipo IN (0, 1) THEN
            INSERT INTO dbo.lj_blocox_controle_gera_xml
                   (id_blocox, codigo_filial, tipo_arquivo, id_equipamento, cro, crz, data_mes,
                    situacao, cod_ret_sefaz, cod_msg_ret_sefaz, msg_ret_sefaz, recibo,
                    data_para_transferencia)
            SELECT v_id + row_number() OVER (ORDER BY f.data_fiscal, f.id_equipamento,
                                                      f.contador_reinicio_operacao, f.qtde_reducoes_z),
                   v_filial, 'RZ', f.id_equipamento, f.contador_reinicio_operacao, f.qtde_reducoes_z,
                   f.data_fiscal::date, 1, NULL, NULL, NULL, NULL, localtimestamp
              FROM dbo.loja_controle_fiscal f
             WHERE f.codigo_filial = v_filial
               AND f.data_fiscal >= v_inicio
               AND coalesce(btrim(f.id_equipamento), '') <> ''
               AND (v_todos OR v_equip = '' OR f.id_equipamento = v_equip)
               AND NOT EXISTS (
                       SELECT 1 FROM dbo.lj_blocox_controle_gera_xml c
                        WHERE c.codigo_filial = v_filial
                          AND c.tipo_arquivo = 'RZ'
                          AND c.id_equipamento = f.id_equipamento
                          AND c.cro = f.contador_reinicio_operacao
                          AND c.crz = f.qtde_reducoes_z
                          AND c.data_mes::date = f.data_fiscal::date);
            SELECT coalesce(max(c.id_blocox), 0) INTO v_id
              FROM dbo.lj_blocox_controle_gera_xml c WHERE c.codigo_filial = v_filial;
        END IF;

        IF v_tipo IN (0, 2) THEN
            v_mes := date_trunc('month', v_inicio)::date;
            WHILE v_mes < date_trunc('month', current_date)::date LOOP
                v_fim := (v_mes + interval '1 month' - interval '1 day')::date;
                IF NOT EXISTS (
                        SELECT 1 FROM dbo.lj_blocox_controle_gera_xml c
                         WHERE c.codigo_filial = v_filial
                           AND c.tipo_arquivo = 'EM'
                           AND c.data_mes >= v_mes
                           AND c.data_mes < v_fim + 1) THEN
                    v_id := v_id + 1;
                    IF EXISTS (SELECT 1 FROM dbo.fx_blocox_posicao_estoque(v_filial, v_fim)) THEN
                        INSERT INTO dbo.lj_blocox_controle_gera_xml
                               (id_blocox, codigo_filial, tipo_arquivo, id_equipamento, cro, crz,
                                data_mes, situacao, data_para_transferencia)
                        VALUES (v_id, v_filial, 'EM', NULL, NULL, NULL, v_fim, 1, localtimestamp);
                    ELSE
                        INSERT INTO dbo.lj_blocox_controle_gera_xml
                               (id_blocox, codigo_filial, tipo_arquivo, id_equipamento, cro, crz,
                                data_mes, situacao, msg_ret_sefaz, data_para_transferencia)
                        VALUES (v_id, v_filial, 'EM', NULL, NULL, NULL, v_fim, 999,
                                'Nada a gerar: sem estoque da loja em ' || to_char(v_fim, 'DD/MM/YYYY') || '.',
                                localtimestamp);
                    END IF;
                END IF;
                v_mes := (v_mes + interval '1 month')::date;
            END LOOP;
        END IF;
    END IF;

    RETURN QUERY
        SELECT * FROM dbo.fx_lj_verificar_pendencias_blocox(v_filial, v_tipo, v_equip,
                                                            $6, $7, coalesce($8, 0));
END;
$$;

-- EXEC DBO.LX_BLOCOX_GERA_XML_REDUCAOZ cro, crz, 'yyyymmdd', 'equipamento', 'filial', 'terminal', 'credenciamento'
-- Monta o XML (BLocoX_ReducaoZ, sem assinatura) da Redução Z da loja com esse ECF, CRO, CRZ e
-- data fiscal, com o estabelecimento (CNPJ/IE) e o ECF (LOJA_IMPRESSORAS_FISCAIS); cria o
-- registro de controle se não houver, grava o XML em LJ_BLOCOX_XML e põe o controle em
-- SITUACAO 2, sem retorno da SEFAZ nem recibo.
-- @LXNAOGERA: não há essa Redução Z. @LXDATAERR: equipamento não informado, loja sem cadastro
-- ou sem CNPJ, ECF não cadastrado ou com outro CNPJ, GT final menor que o inicial.
CREATE FUNCTION dbo.lx_blocox_gera_xml_reducaoz(
    cro                    integer,
    crz                    integer,
    data                   varchar,
    id_equipamento         varchar,
    codigo_filial          varchar,
    terminal               varchar,
    numero_credenciamento  varchar)
RETURNS void
LANGUAGE plpgsql VOLATILE
AS $$
#variable_conflict use_column
DECLARE
    v_cro     integer := $1;
    v_crz     integer := $2;
    v_data    date    := dbo.fx_blocox_data($3);
    v_equip   varchar := btrim(coalesce($4, ''));
    v_filial  varchar := btrim(coalesce($5, ''));
    v_term    varchar := btrim(coalesce($6, ''));
    v_cred    varchar := btrim(coalesce($7, ''));
    r_rz      dbo.loja_controle_fiscal%ROWTYPE;
    r_ecf     dbo.loja_impressoras_fiscais%ROWTYPE;
    r_est     record;
    v_id      integer;
    v_xml     xml;
BEGIN
    IF v_data IS NULL THEN
        RAISE EXCEPTION '@LXDATAERR Data da Redução Z não informada.';
    END IF;
    IF v_equip = '' THEN
        RAISE EXCEPTION '@LXDATAERR Identificação do equipamento (ID_EQUIPAMENTO) não informada para a Redução Z.';
    END IF;

    SELECT f.* INTO r_rz
      FROM dbo.loja_controle_fiscal f
     WHERE f.codigo_filial = v_filial
       AND f.id_equipamento = v_equip
       AND f.contador_reinicio_operacao = v_cro
       AND f.qtde_reducoes_z = v_crz
       AND f.data_fiscal >= v_data AND f.data_fiscal < v_data + 1
     ORDER BY f.data_fiscal
     LIMIT 1;
    IF NOT FOUND THEN
        RAISE EXCEPTION '@LXNAOGERA Redução Z não encontrada em LOJA_CONTROLE_FISCAL (loja %, equipamento %, data %, CRO %, CRZ %).',
            v_filial, v_equip, to_char(v_data, 'DD/MM/YYYY'), v_cro, v_crz;
    END IF;

    SELECT * INTO r_est FROM dbo.fx_blocox_estabelecimento(v_filial);

    SELECT i.* INTO r_ecf
      FROM dbo.loja_impressoras_fiscais i
     WHERE i.codigo_filial = v_filial
       AND i.id_equipamento = v_equip
     ORDER BY i.id_impressora
     LIMIT 1;
    IF NOT FOUND THEN
        RAISE EXCEPTION '@LXDATAERR Impressora fiscal do equipamento % não cadastrada em LOJA_IMPRESSORAS_FISCAIS da loja %.',
            v_equip, v_filial;
    END IF;
    IF dbo.fx_blocox_digitos(r_ecf.cnpj_estabelecimento) <> ''
       AND dbo.fx_blocox_digitos(r_ecf.cnpj_estabelecimento) <> r_est.cnpj THEN
        RAISE EXCEPTION '@LXDATAERR CNPJ do ECF % (%) diferente do CNPJ do estabelecimento (%).',
            v_equip, dbo.fx_blocox_digitos(r_ecf.cnpj_estabelecimento), r_est.cnpj;
    END IF;
    IF r_rz.gt_final < r_rz.gt_inicial THEN
        RAISE EXCEPTION '@LXDATAERR Redução Z % do equipamento % com GT final (%) menor que o inicial (%).',
            v_crz, v_equip, r_rz.gt_final, r_rz.gt_inicial;
    END IF;

    -- Registro de controle (o mesmo que Main.GerarUmXML procura).
    SELECT c.id_blocox INTO v_id
      FROM dbo.lj_blocox_controle_gera_xml c
     WHERE c.codigo_filial = v_filial
       AND c.tipo_arquivo = 'RZ'
       AND c.id_equipamento = v_equip
       AND c.data_mes = v_data
       AND c.cro = v_cro
       AND c.crz = v_crz
     ORDER BY c.id_blocox
     LIMIT 1;
    IF NOT FOUND THEN
        v_id := dbo.fx_blocox_proximo_id(v_filial);
        INSERT INTO dbo.lj_blocox_controle_gera_xml
               (id_blocox, codigo_filial, tipo_arquivo, id_equipamento, cro, crz, data_mes,
                situacao, data_para_transferencia)
        VALUES (v_id, v_filial, 'RZ', v_equip, v_cro, v_crz, v_data, 1, localtimestamp);
    END IF;

    v_xml := xmlelement(name "BLocoX_ReducaoZ", xmlattributes('1.0' AS "Versao"),
        xmlelement(name "Cabecalho",
            xmlelement(name "DataHoraInicio", dbo.fx_blocox_datahora(localtimestamp(0))),
            xmlelement(name "TipoArquivo", 'RZ'),
            xmlelement(name "IdBlocoX", v_id),
            xmlelement(name "CodigoFilial", v_filial),
            xmlelement(name "Terminal", v_term)),
        xmlelement(name "Mensagem",
            xmlelement(name "Estabelecimento",
                xmlelement(name "Cnpj", r_est.cnpj),
                xmlelement(name "InscricaoEstadual", r_est.ie),
                xmlelement(name "RazaoSocial", r_est.razao_social),
                xmlelement(name "Uf", r_est.uf)),
            xmlelement(name "PafEcf",
                xmlelement(name "NumeroCredenciamento",
                    coalesce(nullif(v_cred, ''), btrim(r_ecf.credenciamento_uf), ''))),
            xmlelement(name "Ecf",
                xmlelement(name "IdEquipamento", v_equip),
                xmlelement(name "NumeroFabricacao", coalesce(btrim(r_ecf.numero_de_serie), '')),
                xmlelement(name "MfAdicional", coalesce(btrim(r_ecf.mf_adicional), '')),
                xmlelement(name "Tipo", coalesce(btrim(r_ecf.tipo_ecf), '')),
                xmlelement(name "Marca", coalesce(btrim(r_ecf.marca), '')),
                xmlelement(name "Modelo", coalesce(btrim(r_ecf.modelo), '')),
                xmlelement(name "VersaoSoftwareBasico", coalesce(btrim(r_ecf.firmware), '')),
                xmlelement(name "DataHoraSoftwareBasico", dbo.fx_blocox_datahora(r_ecf.data_hora_sb)),
                xmlelement(name "NumeroEcf", coalesce(r_ecf.ecf::integer, r_rz.ecf)),
                xmlelement(name "DadosReducaoZ",
                    xmlelement(name "DataReferencia", to_char(r_rz.data_fiscal, 'YYYY-MM-DD')),
                    xmlelement(name "DataHoraEmissao", dbo.fx_blocox_datahora(r_rz.data_hora_reducao_z)),
                    xmlelement(name "Terminal", r_rz.terminal),
                    xmlelement(name "CRO", r_rz.contador_reinicio_operacao),
                    xmlelement(name "CRZ", r_rz.qtde_reducoes_z),
                    xmlelement(name "COOInicial", r_rz.cf_inicial),
                    xmlelement(name "COOFinal", r_rz.cf_final),
                    xmlelement(name "GrandeTotalInicial", round(coalesce(r_rz.gt_inicial, 0), 2)),
                    xmlelement(name "GrandeTotalFinal", round(coalesce(r_rz.gt_final, 0), 2)),
                    xmlelement(name "VendaBruta", round(coalesce(r_rz.total_bruto, 0), 2)),
                    xmlelement(name "VendaLiquida", round(coalesce(r_rz.total_bruto, 0)
                                                          - coalesce(r_rz.total_cancelado, 0)
                                                          - coalesce(r_rz.total_desconto, 0)
                                                          - coalesce(r_rz.total_cancelado_issqn, 0)
                                                          - coalesce(r_rz.total_desconto_issqn, 0), 2)),
                    xmlelement(name "Totalizadores",
                        xmlelement(name "Cancelamentos", round(coalesce(r_rz.total_cancelado, 0), 2)),
                        xmlelement(name "Descontos", round(coalesce(r_rz.total_desconto, 0), 2)),
                        xmlelement(name "Acrescimos", round(coalesce(r_rz.total_acrescimo, 0), 2)),
                        xmlelement(name "Isento", round(coalesce(r_rz.total_isento, 0), 2)),
                        xmlelement(name "NaoTributado", round(coalesce(r_rz.total_nao_tributavel, 0), 2)),
                        xmlelement(name "SubstituicaoTributaria", round(coalesce(r_rz.total_substituicao, 0), 2)),
                        xmlelement(name "OperacoesNaoFiscais", round(coalesce(r_rz.total_opnf, 0), 2)),
                        xmlelement(name "CancelamentosIssqn", round(coalesce(r_rz.total_cancelado_issqn, 0), 2)),
                        xmlelement(name "DescontosIssqn", round(coalesce(r_rz.total_desconto_issqn, 0), 2)),
                        xmlelement(name "AcrescimosIssqn", round(coalesce(r_rz.total_acrescimo_issqn, 0), 2)))))));

    PERFORM dbo.fx_blocox_gravar_xml(v_id, v_filial, v_xml);
END;
$$;

-- EXEC DBO.LX_BLOCOX_GERA_XML_ESTOQUE 'filial', 'yyyymmdd', 'credenciamento', validar_schema, permite_vazio
-- Monta o XML (BLocoX_Estoque, sem assinatura) do estoque da loja no mês da data (posição no
-- último dia do mês, ver FX_BLOCOX_POSICAO_ESTOQUE); cria o registro de controle EM com
-- DATA_MES = a data recebida se não houver, grava o XML em LJ_BLOCOX_XML e põe o controle em
-- SITUACAO 2, sem retorno da SEFAZ nem recibo.
-- validar_schema = 1: confere os campos de cada produto (código até 60, descrição até 120,
-- unidade até 6 caracteres, não vazios; quantidade e valor unitário não negativos).
-- @LXNAOGERA: sem estoque e permite_vazio = 0. @LXDATAERR: loja sem cadastro ou sem CNPJ,
-- produto inválido na validação.
CREATE FUNCTION dbo.lx_blocox_gera_xml_estoque(
    codigo_filial          varchar,
    data                   varchar,
    numero_credenciamento  varchar,
    validar_schema         integer,
    permite_vazio          integer)
RETURNS void
LANGUAGE plpgsql VOLATILE
AS $$
#variable_conflict use_column
DECLARE
    v_filial  varchar := btrim(coalesce($1, ''));
    v_data    date    := dbo.fx_blocox_data($2);
    v_cred    varchar := btrim(coalesce($3, ''));
    v_validar boolean := coalesce($4, 0) = 1;
    v_vazio   boolean := coalesce($5, 0) = 1;
    v_ini     date;
    v_fim     date;
    v_qtde    integer;
    v_total   numeric;
    v_erros   text;
    r_est     record;
    v_id      integer;
    v_itens   xml;
    v_xml     xml;
BEGIN
    IF v_data IS NULL THEN
        RAISE EXCEPTION '@LXDATAERR Data de referência do estoque não informada.';
    END IF;
    v_ini := date_trunc('month', v_data)::date;
    v_fim := (v_ini + interval '1 month' - interval '1 day')::date;

    SELECT count(*)::integer, coalesce(sum(round(e.qtde_estoque * e.valor_unitario, 2)), 0)
      INTO v_qtde, v_total
      FROM dbo.fx_blocox_posicao_estoque(v_filial, v_fim) e;
    IF v_qtde = 0 AND NOT v_vazio THEN
        RAISE EXCEPTION '@LXNAOGERA Sem estoque da loja % em % (ESTOQUE_PRODUTOS).',
            v_filial, to_char(v_fim, 'DD/MM/YYYY');
    END IF;

    SELECT * INTO r_est FROM dbo.fx_blocox_estabelecimento(v_filial);

    IF v_validar THEN
        SELECT string_agg(format('%s: %s', coalesce(nullif(e.produto, ''), '(sem código)'), e.erro), '; ')
          INTO v_erros
          FROM (SELECT x.produto,
                       concat_ws(', ',
                           CASE WHEN btrim(coalesce(x.produto, '')) = '' OR length(x.produto) > 60
                                THEN 'código inválido' END,
                           CASE WHEN btrim(coalesce(x.desc_produto, '')) = '' OR length(x.desc_produto) > 120
                                THEN 'descrição inválida' END,
                           CASE WHEN btrim(coalesce(x.unidade, '')) = '' OR length(x.unidade) > 6
                                THEN 'unidade inválida' END,
                           CASE WHEN x.qtde_estoque < 0 THEN 'quantidade negativa' END,
                           CASE WHEN x.valor_unitario < 0 THEN 'valor unitário negativo' END) AS erro
                  FROM dbo.fx_blocox_posicao_estoque(v_filial, v_fim) x) e
         WHERE e.erro <> '';
        IF v_erros IS NOT NULL THEN
            RAISE EXCEPTION '@LXDATAERR Estoque de % fora do esquema: %', to_char(v_fim, 'MM/YYYY'), left(v_erros, 1500);
        END IF;
    END IF;

    SELECT c.id_blocox INTO v_id
      FROM dbo.lj_blocox_controle_gera_xml c
     WHERE c.codigo_filial = v_filial
       AND c.tipo_arquivo = 'EM'
       AND c.data_mes = v_data
     ORDER BY c.id_blocox
     LIMIT 1;
    IF NOT FOUND THEN
        v_id := dbo.fx_blocox_proximo_id(v_filial);
        INSERT INTO dbo.lj_blocox_controle_gera_xml
               (id_blocox, codigo_filial, tipo_arquivo, id_equipamento, cro, crz, data_mes,
                situacao, data_para_transferencia)
        VALUES (v_id, v_filial, 'EM', NULL, NULL, NULL, v_data, 1, localtimestamp);
    END IF;

    SELECT xmlagg(xmlelement(name "Produto",
                      xmlelement(name "Codigo", btrim(e.produto)),
                      xmlelement(name "Descricao", btrim(e.desc_produto)),
                      xmlelement(name "Unidade", btrim(e.unidade)),
                      xmlelement(name "Quantidade", round(e.qtde_estoque, 3)),
                      xmlelement(name "ValorUnitario", round(e.valor_unitario, 2)),
                      xmlelement(name "ValorTotal", round(e.qtde_estoque * e.valor_unitario, 2)))
                  ORDER BY e.produto)
      INTO v_itens
      FROM dbo.fx_blocox_posicao_estoque(v_filial, v_fim) e;

    v_xml := xmlelement(name "BLocoX_Estoque", xmlattributes('1.0' AS "Versao"),
        xmlelement(name "Cabecalho",
            xmlelement(name "DataHoraInicioArquivo", dbo.fx_blocox_datahora(localtimestamp(0))),
            xmlelement(name "TipoArquivo", 'EM'),
            xmlelement(name "IdBlocoX", v_id),
            xmlelement(name "CodigoFilial", v_filial)),
        xmlelement(name "Mensagem",
            xmlelement(name "Estabelecimento",
                xmlelement(name "Cnpj", r_est.cnpj),
                xmlelement(name "InscricaoEstadual", r_est.ie),
                xmlelement(name "RazaoSocial", r_est.razao_social),
                xmlelement(name "Uf", r_est.uf)),
            xmlelement(name "PafEcf",
                xmlelement(name "NumeroCredenciamento", v_cred)),
            xmlelement(name "DadosEstoque",
                xmlelement(name "DataInicial", to_char(v_ini, 'YYYY-MM-DD')),
                xmlelement(name "DataFinal", to_char(v_fim, 'YYYY-MM-DD')),
                xmlelement(name "QuantidadeProdutos", v_qtde),
                xmlelement(name "ValorTotal", round(v_total, 2)),
                xmlelement(name "Produtos", v_itens))));

    PERFORM dbo.fx_blocox_gravar_xml(v_id, v_filial, v_xml);
END;
$$;

------------------------------------------------------------------------------------------------
-- Configuração do host: mensagens do Bloco X de Santa Catarina
------------------------------------------------------------------------------------------------
INSERT INTO dbo.lx_config_blocox_mensagem (uf, tipo, tipo_arquivo, qtde, contexto, acao, mensagem) VALUES
    ('SC', 1, 'RZ', 0, 1, 0,
     'Arquivo com Informações da Redução Z do PAF-ECF transmitido com sucesso.\nData: <rzdata>, CRO: <rzcro>, CRZ: <crz>.'),
    ('SC', 1, 'EM', 0, 2, 0,
     'Arquivo com Informações do Estoque Mensal do Estabelecimento transmitido com sucesso.\nPeríodo: <emperiodo>.'),
    ('SC', 2, 'RZ', 1, 1, 1,
     'HÁ <qtde> ARQUIVO(S) COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF PENDENTE(S) DE TRANSMISSÃO AO FISCO.\nO CONTRIBUINTE PODE TRANSMITIR OS ARQUIVOS PELO MENU FISCAL POR MEIO DO COMANDO ''TRANSMITIR ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF''.'),
    ('SC', 2, 'RZ', 10, 1, 2,
     'HÁ <qtde> ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF PENDENTES DE TRANSMISSÃO AO FISCO.\nO PAF-ECF ESTÁ BLOQUEADO ATÉ QUE OS ARQUIVOS SEJAM TRANSMITIDOS PELO MENU FISCAL (COMANDO ''TRANSMITIR ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF'').'),
    ('SC', 2, 'EM', 1, 2, 1,
     'HÁ <qtde> ARQUIVO(S) COM INFORMAÇÕES DO ESTOQUE MENSAL DO ESTABELECIMENTO PENDENTE(S) DE TRANSMISSÃO AO FISCO.\nO CONTRIBUINTE PODE TRANSMITIR OS ARQUIVOS PELO MENU FISCAL POR MEIO DO COMANDO ''TRANSMITIR ARQUIVOS COM INFORMAÇÕES DO ESTOQUE MENSAL DO ESTABELECIMENTO''.'),
    ('SC', 2, 'EM', 2, 2, 2,
     'HÁ <qtde> ARQUIVOS COM INFORMAÇÕES DO ESTOQUE MENSAL DO ESTABELECIMENTO PENDENTES DE TRANSMISSÃO AO FISCO.\nO PAF-ECF ESTÁ BLOQUEADO ATÉ QUE OS ARQUIVOS SEJAM TRANSMITIDOS PELO MENU FISCAL (COMANDO ''TRANSMITIR ARQUIVOS COM INFORMAÇÕES DO ESTOQUE MENSAL DO ESTABELECIMENTO'').'),
    ('SC', 3, 'RZ', 0, 1, 0, NULL),
    ('SC', 3, 'EM', 0, 2, 0, NULL)
ON CONFLICT (uf, tipo, tipo_arquivo, qtde) DO NOTHING;
