-- Stand-in do SQL Server (stubs/SqlServer): banco da loja no PostgreSQL.
-- Parte deste banco: as tabelas comuns da loja (cadastro da loja, do estabelecimento e da
-- filial, e os parâmetros gerais, da loja e do terminal). Scripts posteriores (20_*, 30_*, ...)
-- acrescentam os objetos de cada parte sobre estas tabelas.
-- Somente tabelas, sem dados: os dados são da loja (os testes e a instalação os inserem).
-- Convenções: esquema dbo, nomes em minúsculas sem aspas; BIT -> dbo.bit, TINYINT -> dbo.tinyint.
SET search_path = dbo, public;

-- Lojas de varejo: uma linha por loja (CODIGO_FILIAL), ligada ao estabelecimento
-- (CADASTRO_CLI_FOR.NOME_CLIFOR) e à filial (FILIAIS.FILIAL) pelo nome FILIAL.
-- As sequências são as do PAF-ECF/RE (pré-venda, DAV, pedido, requisição externa).
CREATE TABLE dbo.lojas_varejo (
    codigo_filial            varchar(6)    NOT NULL,
    filial                   varchar(25)   NOT NULL,
    sequencia_re             integer       NULL,
    sequencia_pre_venda      varchar(10)   NULL,
    sequencia_dav            varchar(10)   NULL,
    sequencia_pedido         integer       NULL,
    lx_hash                  bytea         NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_lojas_varejo PRIMARY KEY (codigo_filial)
);
CREATE INDEX ix_lojas_varejo_filial ON dbo.lojas_varejo (filial);

-- Cadastro de clientes e fornecedores; a loja é o registro cujo NOME_CLIFOR é LOJAS_VAREJO.FILIAL
-- (CNPJ em CGC_CPF, inscrição estadual em RG_IE, UF que escolhe a configuração do Bloco X).
-- Todas as colunas são texto: os chamadores usam ISNULL(coluna, '').
CREATE TABLE dbo.cadastro_cli_for (
    nome_clifor                varchar(25)   NOT NULL,
    cgc_cpf                    varchar(19)   NULL,
    rg_ie                      varchar(19)   NULL,
    uf                         varchar(2)    NULL,
    cidade                     varchar(35)   NULL,
    ddd1                       varchar(4)    NULL,
    razao_social               varchar(90)   NULL,
    indicador_fiscal_terceiro  varchar(10)   NULL,
    endereco                   varchar(90)   NULL,
    email                      varchar(100)  NULL,
    data_para_transferencia    timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_cadastro_cli_for PRIMARY KEY (nome_clifor)
);

-- Filiais da empresa: MATRIZ é a FILIAL da matriz (ela própria, para a matriz).
CREATE TABLE dbo.filiais (
    filial                   varchar(25)   NOT NULL,
    matriz                   varchar(25)   NULL,
    cgc_cpf                  varchar(19)   NULL,
    empresa                  varchar(25)   NULL,
    rede_lojas               varchar(25)   NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_filiais PRIMARY KEY (filial)
);

-- Parâmetros gerais (valor da rede), com o valor da loja em PARAMETROS_LOJA e o do
-- terminal em PARAMETROS_LOJA_TERMINAL (o mais específico prevalece).
CREATE TABLE dbo.parametros (
    parametro                varchar(25)   NOT NULL,
    desc_parametro           varchar(255)  NULL,
    valor_atual              varchar(1000) NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_parametros PRIMARY KEY (parametro)
);

CREATE TABLE dbo.parametros_loja (
    codigo_filial            varchar(6)    NOT NULL,
    parametro                varchar(25)   NOT NULL,
    valor_atual              varchar(1000) NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_parametros_loja PRIMARY KEY (codigo_filial, parametro)
);

CREATE TABLE dbo.parametros_loja_terminal (
    codigo_filial            varchar(6)    NOT NULL,
    terminal                 varchar(3)    NOT NULL,
    parametro                varchar(25)   NOT NULL,
    valor_atual              varchar(1000) NULL,
    data_para_transferencia  timestamp     NULL DEFAULT localtimestamp,
    CONSTRAINT pk_parametros_loja_terminal PRIMARY KEY (codigo_filial, terminal, parametro)
);
