-- Dados de uma loja de SC para experimentar o exemplo do Bloco X (PostgreSQL, no banco criado pelo stand-in do SQL Server).
-- Uso: PGPASSWORD=postgres psql -h 127.0.0.1 -U postgres -d LOJA_EXEMPLO -v assunto="<assunto do certificado>" -f examples/BlocoX/loja.sql
SET search_path = dbo, public;
INSERT INTO filiais (filial, matriz, cgc_cpf, empresa, rede_lojas) VALUES ('LOJA CENTRO', 'LOJA CENTRO', '12345678000195', '1', '01');
INSERT INTO cadastro_cli_for (nome_clifor, cgc_cpf, rg_ie, uf, cidade, razao_social) VALUES ('LOJA CENTRO', '12345678000195', '251234567', 'SC', 'FLORIANOPOLIS', 'LOJA CENTRO LTDA');
INSERT INTO lojas_varejo (codigo_filial, filial) VALUES ('000001', 'LOJA CENTRO');
INSERT INTO lx_config_blocox (uf, url_envio, url_consulta) VALUES ('SC', 'http://127.0.0.1:18080/wsDfeSiv/Recepcao.asmx', 'http://127.0.0.1:18080/wsDfeSiv/Recepcao.asmx');
INSERT INTO parametros_loja (codigo_filial, parametro, valor_atual) VALUES ('000001', 'ECNPJ_A1_1', :'assunto');
INSERT INTO loja_impressoras_fiscais (codigo_filial, id_impressora, numero_de_serie, terminal, modelo, firmware, id_equipamento, tipo_ecf, marca, ecf, cnpj_estabelecimento, ie_estabelecimento)
VALUES ('000001', 1, 'BE0123456789', '001', 'MP-4200 TH FI', '01.00.02', 'BE0123456789', 'ECF-IF', 'BEMATECH', 1, '12345678000195', '251234567');
-- Duas reduções Z no mês retrasado e estoque desde então.
INSERT INTO loja_controle_fiscal (codigo_filial, terminal, data_fiscal, filial, id_equipamento, ecf, gt_inicial, gt_final, cf_inicial, cf_final,
                                  qtde_reducoes_z, contador_reinicio_operacao, total_bruto, total_cancelado, total_desconto, data_hora_reducao_z)
SELECT '000001', '001', d, 'LOJA CENTRO', 'BE0123456789', 1, gt, gt + 250, coo, coo + 20, crz, 1, 250, 0, 0, d + interval '22 hours'
  FROM (VALUES (date_trunc('month', current_date) - interval '2 months' + interval '9 days', 1000, 100, 5),
               (date_trunc('month', current_date) - interval '2 months' + interval '10 days', 1250, 121, 6)) AS rz(d, gt, coo, crz);
INSERT INTO produtos (produto, desc_produto, unidade) VALUES ('0001', 'CAMISETA', 'UN'), ('0002', 'CALCA JEANS', 'UN');
INSERT INTO estoque_produtos (codigo_filial, produto, data_estoque, qtde_estoque, valor_unitario)
VALUES ('000001', '0001', date_trunc('month', current_date) - interval '2 months', 8, 39.90),
       ('000001', '0002', date_trunc('month', current_date) - interval '2 months', 5, 120.00);
