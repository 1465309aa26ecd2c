-- Stand-in do SQL Server (stubs/SqlServer): objetos do banco da loja usados pelo módulo de requisição externa (Beltaro.ModuloRequisicaoExterna).
SET search_path = dbo, public;

CREATE TABLE dbo.clientes_varejo (
    codigo_cliente varchar(14) PRIMARY KEY,
    cliente_varejo varchar(40)
);

CREATE TABLE dbo.loja_pedido (
    codigo_filial_origem varchar(6) NOT NULL,
    pedido integer NOT NULL,
    lx_tipo_pre_venda dbo.tinyint,          -- 1 = pré-venda, 2 = DAV
    sequencial_pre_venda varchar(10),
    ccf_venda integer,
    id_equipamento_dav varchar(20),
    valor_total numeric(14,2),
    desconto numeric(14,2),
    frete numeric(14,2),
    outras_despesas numeric(14,2),
    tipo_pedido smallint NOT NULL DEFAULT 1,
    codigo_cliente varchar(14) NOT NULL DEFAULT '',
    cre integer,
    cancelado dbo.bit NOT NULL DEFAULT 0,
    PRIMARY KEY (codigo_filial_origem, pedido)
);

CREATE TABLE dbo.loja_pedido_produto (
    codigo_filial_origem varchar(6) NOT NULL,
    pedido integer NOT NULL,
    item integer NOT NULL,
    codigo_barra varchar(25),
    descr_produto varchar(40),
    qtde integer,
    unidade varchar(5),
    preco_liquido numeric(14,2),
    desconto_item numeric(14,2),
    outras_despesas numeric(14,2),
    situacao_tributaria varchar(3),
    PRIMARY KEY (codigo_filial_origem, pedido, item)
);

CREATE TABLE dbo.lj_re (
    codigo_filial varchar(6) NOT NULL,
    data_hora_re timestamp NOT NULL,
    cre integer,
    origem char(1),                         -- M, I ou O
    valor_re numeric(14,2),
    situacao char(1),                       -- P = registrada, A = confirmada, D = denegada
    pedido integer NOT NULL,
    lx_tipo_pre_venda dbo.tinyint,
    sequencial_pre_venda varchar(10),
    numero_ccf integer,
    id_equipamento varchar(20),
    motivo_denegada varchar(250),
    data_para_transferencia timestamp NOT NULL DEFAULT now(),
    PRIMARY KEY (codigo_filial, pedido, data_hora_re)
);
