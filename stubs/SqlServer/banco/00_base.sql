-- Stand-in do SQL Server (stubs/SqlServer): base do banco da loja no PostgreSQL.
-- Esquema dbo e os tipos do SQL Server que o PostgreSQL não tem.
-- Colunas BIT e TINYINT das tabelas usam os domínios abaixo; o stand-in os devolve como BIT e TINYINT.
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE DOMAIN dbo.bit AS smallint CHECK (VALUE IN (0, 1));
CREATE DOMAIN dbo.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);

-- Esquema das tabelas temporárias globais (##X do T-SQL vira tempdb.x, visível a todas as sessões;
-- o stand-in a apaga quando a sessão que a criou termina).
CREATE SCHEMA IF NOT EXISTS tempdb;

-- GETDATE(): hora local da instrução, com a precisão de milissegundos do DATETIME.
CREATE FUNCTION dbo.getdate() RETURNS timestamp(3) LANGUAGE sql STABLE
AS $$ SELECT statement_timestamp()::timestamp(3) $$;

-- Concatenação com + (T-SQL): texto + texto. Números continuam somando com os operadores do PostgreSQL.
CREATE FUNCTION dbo.tsql_concatenar(text, text) RETURNS text LANGUAGE sql IMMUTABLE
AS $$ SELECT $1 || $2 $$;
CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = dbo.tsql_concatenar);

-- datetime + n / datetime - n: n dias, como no T-SQL.
CREATE FUNCTION dbo.tsql_mais_dias(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE
AS $$ SELECT $1 + $2 * interval '1 day' $$;
CREATE FUNCTION dbo.tsql_menos_dias(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE
AS $$ SELECT $1 - $2 * interval '1 day' $$;
CREATE OPERATOR dbo.+ (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = dbo.tsql_mais_dias);
CREATE OPERATOR dbo.- (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = dbo.tsql_menos_dias);

-- ISNUMERIC(x): 1 quando o texto é um número.
CREATE FUNCTION dbo.isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE
AS $$ SELECT CASE WHEN $1 ~ '^\s*[-+]?\$?\s*([0-9][0-9,]*\.?[0-9]*|\.[0-9]+)([eEdD][-+]?[0-9]+)?\s*$' THEN 1 ELSE 0 END $$;

-- CHARINDEX(procurado, texto[, início]) sem distinguir maiúsculas (collation CI).
CREATE FUNCTION dbo.charindex(procurado text, texto text, inicio integer DEFAULT 1) RETURNS integer LANGUAGE sql IMMUTABLE
AS $$
    SELECT CASE WHEN procurado IS NULL OR texto IS NULL THEN NULL
                WHEN strpos(lower(substr(texto, greatest(coalesce(inicio, 1), 1))), lower(procurado)) = 0 THEN 0
                ELSE strpos(lower(substr(texto, greatest(coalesce(inicio, 1), 1))), lower(procurado)) + greatest(coalesce(inicio, 1), 1) - 1 END
$$;

-- DATEDIFF(parte, a, b): número de fronteiras da parte cruzadas entre a e b.
CREATE FUNCTION dbo.datediff(parte text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE
AS $$
    SELECT CASE parte
        WHEN 'year' THEN (extract(year FROM b) - extract(year FROM a))::integer
        WHEN 'quarter' THEN ((extract(year FROM b) - extract(year FROM a)) * 4 + extract(quarter FROM b) - extract(quarter FROM a))::integer
        WHEN 'month' THEN ((extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a))::integer
        WHEN 'day' THEN (b::date - a::date)
        WHEN 'week' THEN ((b::date - extract(dow FROM b)::integer) - (a::date - extract(dow FROM a)::integer)) / 7
        WHEN 'hour' THEN ((extract(epoch FROM date_trunc('hour', b)) - extract(epoch FROM date_trunc('hour', a))) / 3600)::integer
        WHEN 'minute' THEN ((extract(epoch FROM date_trunc('minute', b)) - extract(epoch FROM date_trunc('minute', a))) / 60)::integer
        WHEN 'second' THEN (extract(epoch FROM date_trunc('second', b)) - extract(epoch FROM date_trunc('second', a)))::integer
        ELSE ((extract(epoch FROM b) - extract(epoch FROM a)) * 1000)::integer END
$$;

-- OBJECT_ID('dbo.X' | 'X' | 'TEMPDB..##X' | '#X'): OID da tabela (ou função) ou NULL.
CREATE FUNCTION dbo.object_id(nome text, tipo text DEFAULT NULL) RETURNS integer LANGUAGE plpgsql STABLE
AS $$
DECLARE
    partes text[] := string_to_array(replace(replace(nome, '[', ''), ']', ''), '.');
    base text := partes[array_length(partes, 1)];
    esquema text := 'dbo';
    o oid;
BEGIN
    IF base LIKE '##%' THEN
        o := to_regclass('tempdb.' || quote_ident(lower(substr(base, 3))));
    ELSIF base LIKE '#%' THEN
        o := to_regclass('pg_temp.' || quote_ident(lower(substr(base, 2))));
    ELSE
        IF array_length(partes, 1) >= 2 AND partes[array_length(partes, 1) - 1] <> '' THEN
            esquema := lower(partes[array_length(partes, 1) - 1]);
        END IF;
        o := to_regclass(quote_ident(esquema) || '.' || quote_ident(lower(base)));
        IF o IS NULL THEN
            SELECT p.oid INTO o FROM pg_proc p JOIN pg_namespace s ON s.oid = p.pronamespace
             WHERE s.nspname = esquema AND p.proname = lower(base) LIMIT 1;
        END IF;
    END IF;
    RETURN (o::bigint & 2147483647)::integer;
END
$$;

-- SERVERPROPERTY(nome): o que um SQL Server 2019 responderia.
CREATE FUNCTION dbo.serverproperty(nome text) RETURNS text LANGUAGE sql IMMUTABLE
AS $$
    SELECT CASE lower(nome)
        WHEN 'productversion' THEN '15.0.2000.5'
        WHEN 'productmajorversion' THEN '15'
        WHEN 'productminorversion' THEN '0'
        WHEN 'productlevel' THEN 'RTM'
        WHEN 'edition' THEN 'Developer Edition (64-bit)'
        WHEN 'engineedition' THEN '3'
        WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS'
        WHEN 'machinename' THEN 'PGTDS'
        WHEN 'servername' THEN 'PGTDS'
        WHEN 'isintegratedsecurityonly' THEN '0'
        ELSE NULL END
$$;
