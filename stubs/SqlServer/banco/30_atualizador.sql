-- Stand-in do SQL Server (stubs/SqlServer): objetos do banco da loja lidos pelo atualizador do PDV (Beltaro.POS1985.BO).
SET search_path = dbo, public;

-- Parâmetros vigentes para a loja e o terminal: o valor do terminal, senão o da loja, senão o geral.
-- O terceiro argumento filtra um parâmetro (NULL = todos). A terceira coluna é o valor.
CREATE FUNCTION dbo.fn_getparameter(codigo_filial varchar, terminal varchar, parametro varchar)
RETURNS TABLE (parametro varchar, desc_parametro varchar, valor_atual varchar)
LANGUAGE sql STABLE AS $$
    SELECT p.parametro, p.desc_parametro,
           COALESCE(t.valor_atual, l.valor_atual, p.valor_atual)
      FROM dbo.parametros p
      LEFT JOIN dbo.parametros_loja l ON l.parametro = p.parametro AND l.codigo_filial = $1
      LEFT JOIN dbo.parametros_loja_terminal t ON t.parametro = p.parametro AND t.codigo_filial = $1 AND t.terminal = $2
     WHERE $3 IS NULL OR p.parametro = $3
     ORDER BY p.parametro
$$;
