// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): execução de lotes T-SQL.
// IF/ELSE, BEGIN/END, WHILE, DECLARE, SET e EXEC são executados aqui; cada outra instrução é traduzida
// (Tradutor) e executada no PostgreSQL com as variáveis como parâmetros posicionais.
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

sealed class Executor
{
    readonly Sessao s;
    readonly Resposta r;
    readonly bool rpc;
    (byte token, int status, int cmd, long linhas)? pendente;
    bool houveErro, retornou, interromper, continuar;
    long ultimaContagem;
    Dictionary<string, Variavel> vars;
    List<Variavel> parametros;
    Dictionary<string, int> indices;

    static readonly ConcurrentDictionary<(string, uint), Dictionary<short, string>> dominios = new();

    public Executor(Sessao s, Resposta r, bool rpc) { this.s = s; this.r = r; this.rpc = rpc; }

    // ---------------- tokens DONE ----------------
    void Antes()
    {
        if (pendente is var (t, st, c, n)) { r.Done(t, st | 0x0001, c, n); pendente = null; }
    }

    void Done(byte token, int cmd, long linhas, bool conta)
    {
        Antes();
        pendente = (token, conta && !s.NoCount ? 0x0010 : 0, cmd, conta ? linhas : 0);
    }

    byte TokenInstrucao => rpc ? (byte)0xFF : (byte)0xFD;

    public void Erro(ErroSql e)
    {
        Antes();
        r.Erro(e.Numero, e.Classe, e.Message);
        houveErro = true;
    }

    public void Finalizar()
    {
        if (rpc)
        {
            Antes();
            r.ReturnStatus(houveErro ? -6 : 0);
            r.Done(0xFE, houveErro ? 0x0002 : 0, 0, 0);
        }
        else if (pendente is var (t, st, c, n)) { r.Done(t, st | (houveErro ? 0x0002 : 0), c, n); pendente = null; }
        else r.Done(0xFD, houveErro ? 0x0002 : 0, 0, 0);
    }

    // ---------------- lote ----------------
    public void ExecutarLote(string sql, Dictionary<string, Variavel> variaveis)
    {
        vars = variaveis;
        try
        {
            var parser = new TSql160Parser(true);
            var arvore = parser.Parse(new StringReader(sql), out IList<ParseError> erros);
            if (erros.Count > 0)
                throw new ErroSql(102, "Incorrect syntax (linha " + erros[0].Line + ", coluna " + erros[0].Column + "): " + erros[0].Message, 15);
            foreach (var lote in ((TSqlScript)arvore).Batches)
                Lista(lote.Statements);
        }
        catch (Exception e) { Erro(Converter(e)); }
    }

    public static ErroSql Converter(Exception e)
    {
        if (e is ErroSql es) return es;
        if (e is PostgresException pe)
        {
            int num = pe.SqlState switch
            {
                "23505" => 2627, "42P01" => 208, "42703" => 207, "42P07" => 2714, "23503" => 547, "23502" => 515,
                "22P02" or "22007" or "22008" => 245, "57014" => 3617, "42883" => 4121, "22012" => 8134, "40P01" => 1205,
                _ => 50000
            };
            Log.Debug("erro pg " + pe.SqlState + ": " + pe.MessageText + (pe.Position > 0 ? " pos " + pe.Position : "") + " | " + pe.InternalQuery);
            return new ErroSql(num, pe.MessageText);
        }
        if (e is NpgsqlException ne) return new ErroSql(50000, ne.Message);
        Log.Escrever("erro: " + e);
        return new ErroSql(50000, e.Message);
    }

    void Lista(IList<TSqlStatement> lista)
    {
        foreach (var st in lista)
        {
            if (retornou || interromper || continuar) return;
            Executar(st);
        }
    }

    void Executar(TSqlStatement st)
    {
        switch (st)
        {
            case BeginEndBlockStatement b: Lista(b.StatementList.Statements); break;
            case IfStatement i:
                if (Verdadeiro(i.Predicate)) Executar(i.ThenStatement);
                else if (i.ElseStatement != null) Executar(i.ElseStatement);
                break;
            case WhileStatement w:
                while (!retornou && Verdadeiro(w.Predicate))
                {
                    Executar(w.Statement);
                    continuar = false;
                    if (interromper) { interromper = false; break; }
                }
                break;
            case BreakStatement: interromper = true; break;
            case ContinueStatement: continuar = true; break;
            case ReturnStatement: retornou = true; break;
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    var v = NovaVariavel(e.DataType);
                    vars[e.VariableName.Value] = v;
                    if (e.Value != null) v.Valor = Ajustar(Avaliar(e.Value), v);
                }
                break;
            case SetVariableStatement sv:
            {
                if (sv.Expression == null) throw new ErroSql(102, "SET de variável não suportado: " + Tradutor.Texto(sv));
                var v = Var(sv.Variable.Name);
                object val;
                if (sv.AssignmentKind == AssignmentKind.Equals) val = Avaliar(sv.Expression);
                else
                {
                    var b = new BinaryExpression { FirstExpression = sv.Variable, SecondExpression = new ParenthesisExpression { Expression = sv.Expression } };
                    b.BinaryExpressionType = sv.AssignmentKind switch
                    {
                        AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract, AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply,
                        AssignmentKind.DivideEquals => BinaryExpressionType.Divide, _ => BinaryExpressionType.Add
                    };
                    val = Avaliar(b);
                }
                v.Valor = Ajustar(val, v);
                break;
            }
            case PredicateSetStatement ps:
                if ((ps.Options & SetOptions.NoCount) != 0) s.NoCount = ps.IsOn;
                break;
            case SetOnOffStatement or SetTransactionIsolationLevelStatement or SetCommandStatement or UseStatement
                or SetErrorLevelStatement or SetRowCountStatement or SetTextSizeStatement: break;
            case PrintStatement p:
                Antes(); r.Erro(0, 0, Convert.ToString(Avaliar(p.Expression), CultureInfo.InvariantCulture), info: true);
                break;
            case RaiseErrorStatement re:
            {
                int sev = Convert.ToInt32(Avaliar(re.SecondParameter));
                string msg = Formatar(Convert.ToString(Avaliar(re.FirstParameter), CultureInfo.InvariantCulture), re.OptionalParameters);
                if (sev > 10) throw new ErroSql(50000, msg, (byte)Math.Min(sev, 25));
                Antes(); r.Erro(50000, 0, msg, info: true);
                break;
            }
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw new ErroSql(50000, "THROW");
                throw new ErroSql(Convert.ToInt32(Avaliar(th.ErrorNumber)), Convert.ToString(Avaliar(th.Message), CultureInfo.InvariantCulture));
            case BeginTransactionStatement: Antes(); s.Iniciar(r); break;
            case CommitTransactionStatement: Antes(); if (s.EmTransacao) s.Terminar(r, true); break;
            case RollbackTransactionStatement: Antes(); s.Terminar(r, false); break;
            case SaveTransactionStatement: break;
            case ExecuteStatement ex: Exec(ex.ExecuteSpecification); break;
            case SelectStatement sel when sel.QueryExpression is QuerySpecification q && q.SelectElements.Any(e => e is SelectSetVariable):
                AtribuirSelect(sel, q);
                break;
            case SelectStatement: Pg(Traduzir(st), 0xC1); break;
            case InsertStatement: Pg(Traduzir(st), 0xC3); break;
            case UpdateStatement: Pg(Traduzir(st), 0xC5); break;
            case DeleteStatement: Pg(Traduzir(st), 0xC4); break;
            case CreateTableStatement ct: CriarTabela(ct); break;
            case DropTableStatement dt:
                Pg(Traduzir(st), 0);
                foreach (var o in dt.Objects) s.TemporariasGlobais.Remove(Tradutor.NomeObjeto(o));
                break;
            default: Pg(Traduzir(st), 0); break;
        }
    }

    static string Formatar(string msg, IList<ScalarExpression> _) => msg;

    // ---------------- variáveis ----------------
    Variavel Var(string nome)
    {
        if (!vars.TryGetValue(nome, out var v)) throw new ErroSql(137, "Must declare the scalar variable \"" + nome + "\".", 15);
        return v;
    }

    static Variavel NovaVariavel(DataTypeReference t)
    {
        var pg = Tradutor.TipoPg(t);
        var v = new Variavel(null, null);
        if (pg.StartsWith("varchar(") || pg.StartsWith("char(")) v.Tamanho = int.Parse(pg[(pg.IndexOf('(') + 1)..^1]);
        else if (pg == "varchar") v.Tamanho = 30;
        v.Tipo = pg switch
        {
            "integer" => NpgsqlDbType.Integer, "bigint" => NpgsqlDbType.Bigint, "smallint" => NpgsqlDbType.Smallint,
            "boolean" => NpgsqlDbType.Smallint, "double precision" => NpgsqlDbType.Double, "real" => NpgsqlDbType.Real,
            "timestamp" => NpgsqlDbType.Timestamp, "date" => NpgsqlDbType.Date, "bytea" => NpgsqlDbType.Bytea, "uuid" => NpgsqlDbType.Uuid,
            _ when pg.StartsWith("numeric") => NpgsqlDbType.Numeric,
            _ => null
        };
        return v;
    }

    static object Ajustar(object val, Variavel v)
    {
        if (val == null || val is DBNull) return null;
        var ci = CultureInfo.InvariantCulture;
        switch (v.Tipo)
        {
            case null:
                var t = val switch { DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", ci), bool b => b ? "1" : "0", _ => Convert.ToString(val, ci) };
                return v.Tamanho > 0 && t.Length > v.Tamanho ? t[..v.Tamanho] : t;
            case NpgsqlDbType.Integer: return Convert.ToInt32(val is bool b1 ? (b1 ? 1 : 0) : val, ci);
            case NpgsqlDbType.Bigint: return Convert.ToInt64(val, ci);
            case NpgsqlDbType.Smallint: return val is bool b2 ? (short)(b2 ? 1 : 0) : Convert.ToInt16(val, ci);
            case NpgsqlDbType.Numeric: return Convert.ToDecimal(val, ci);
            case NpgsqlDbType.Double: return Convert.ToDouble(val, ci);
            case NpgsqlDbType.Real: return Convert.ToSingle(val, ci);
            case NpgsqlDbType.Timestamp:
            case NpgsqlDbType.Date: return val is string st ? DateTime.Parse(st, ci) : Convert.ToDateTime(val, ci);
            default: return val;
        }
    }

    // ---------------- tradução e PostgreSQL ----------------
    Tradutor NovoTradutor()
    {
        parametros = new List<Variavel>();
        indices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        return new Tradutor(nome =>
        {
            if (!indices.TryGetValue(nome, out int i))
            {
                parametros.Add(Var(nome));
                indices[nome] = i = parametros.Count;
            }
            return "$" + i;
        }, Global, s.HostName);
    }

    string Global(string nome) => nome.ToUpperInvariant() switch
    {
        "@@ROWCOUNT" => ultimaContagem.ToString(CultureInfo.InvariantCulture),
        "@@TRANCOUNT" => s.EmTransacao ? "1" : "0",
        "@@ERROR" => "0",
        "@@SPID" => "pg_backend_pid()",
        "@@IDENTITY" => "lastval()",
        "@@VERSION" => "'Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (stand-in sobre PostgreSQL)'",
        "@@SERVERNAME" or "@@SERVICENAME" => "'PGTDS'",
        "@@FETCH_STATUS" => "-1",
        "@@LANGID" => "0",
        "@@LANGUAGE" => "'us_english'",
        _ => throw new ErroSql(137, "Variável global não suportada: " + nome)
    };

    string funcaoTabela;   // função de tabela da instrução atual (domínios das colunas do resultado)

    string Traduzir(TSqlStatement st)
    {
        var t = NovoTradutor();
        var sql = t.Instrucao(st);
        funcaoTabela = t.FuncoesTabela.Count == 1 ? t.FuncoesTabela[0] : null;
        return sql;
    }

    object Avaliar(ScalarExpression e)
    {
        if (e is IntegerLiteral il && int.TryParse(il.Value, out int iv)) return iv;
        if (e is StringLiteral sl) return sl.Value;
        if (e is NullLiteral) return null;
        if (e is VariableReference vr) return Var(vr.Name).Valor;
        var sql = "SELECT " + NovoTradutor().Expressao(e);
        object res = null;
        Pg(sql, 0, cr => res = cr.Linhas.Count > 0 ? cr.Linhas[0][0] : null);
        return res;
    }

    bool Verdadeiro(BooleanExpression b)
    {
        var sql = "SELECT CASE WHEN " + NovoTradutor().Condicao(b) + " THEN 1 ELSE 0 END";
        bool res = false;
        Pg(sql, 0, cr => res = cr.Linhas.Count > 0 && Convert.ToInt32(cr.Linhas[0][0]) == 1);
        return res;
    }

    void AtribuirSelect(SelectStatement sel, QuerySpecification q)
    {
        var alvos = q.SelectElements.Select(e => e is SelectSetVariable sv ? Var(sv.Variable.Name) : throw new ErroSql(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.")).ToList();
        var sql = Traduzir(sel);
        Pg(sql, 0, cr =>
        {
            if (cr.Linhas.Count == 0) return;
            var ult = cr.Linhas[^1];
            for (int i = 0; i < alvos.Count; i++) alvos[i].Valor = Ajustar(ult[i], alvos[i]);
        });
    }

    void CriarTabela(CreateTableStatement ct)
    {
        string nome = ct.SchemaObjectName.BaseIdentifier.Value;
        bool global = nome.StartsWith("##");
        if (global) new NpgsqlCommand("CREATE SCHEMA IF NOT EXISTS tempdb", s.Pg).ExecuteNonQuery();
        Pg(Traduzir(ct), 0);
        if (global)
        {
            var pgNome = Tradutor.NomeObjeto(ct.SchemaObjectName);
            s.TemporariasGlobais.Add(pgNome);
            try { new NpgsqlCommand("COMMENT ON TABLE " + pgNome + " IS 'pid:' || pg_backend_pid()", s.Pg).ExecuteNonQuery(); }
            catch
            {
                // COMMENT não aceita expressão: monta o texto aqui
                var pid = new NpgsqlCommand("SELECT pg_backend_pid()", s.Pg).ExecuteScalar();
                new NpgsqlCommand("COMMENT ON TABLE " + pgNome + " IS 'pid:" + pid + "'", s.Pg).ExecuteNonQuery();
            }
        }
    }

    /// <summary>Apaga tabelas ## deixadas por sessões do PostgreSQL que já não existem.</summary>
    public static void LimparTemporariasOrfas(NpgsqlConnection pg)
    {
        var orfas = new List<string>();
        using (var c = new NpgsqlCommand(
            "SELECT c.relname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace " +
            "WHERE n.nspname = 'tempdb' AND c.relkind = 'r' AND NOT EXISTS (SELECT 1 FROM pg_stat_activity a " +
            "WHERE 'pid:' || a.pid = coalesce(obj_description(c.oid, 'pg_class'), ''))", pg))
        using (var rd = c.ExecuteReader()) while (rd.Read()) orfas.Add(rd.GetString(0));
        foreach (var t in orfas)
            try { new NpgsqlCommand("DROP TABLE IF EXISTS tempdb." + Tradutor.Id(t), pg).ExecuteNonQuery(); } catch { }
    }

    // ---------------- procedimentos ----------------
    void Exec(ExecuteSpecification spec)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList sl:
                string texto = string.Concat(sl.Strings.Select(x => Convert.ToString(Avaliar(x), CultureInfo.InvariantCulture)));
                var salvas = vars;
                ExecutarLote(texto, new Dictionary<string, Variavel>(StringComparer.OrdinalIgnoreCase));
                vars = salvas;
                return;
            case ExecutableProcedureReference pr:
                if (pr.ProcedureReference?.ProcedureReference == null) throw new ErroSql(2812, "EXEC de variável não suportado.");
                var nome = pr.ProcedureReference.ProcedureReference.Name;
                if (nome.BaseIdentifier.Value.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    SpExecuteSql(pr.Parameters);
                    return;
                }
                var t = NovoTradutor();
                var args = new List<string>();
                foreach (var p in pr.Parameters)
                {
                    if (p.IsOutput) continue;
                    string valor = p.ParameterValue is ColumnReferenceExpression c && c.MultiPartIdentifier?.Count == 1
                        ? Tradutor.Literal(c.MultiPartIdentifier.Identifiers[0].Value)      // EXEC p abc == EXEC p 'abc'
                        : t.Expressao(p.ParameterValue);
                    args.Add(p.Variable != null ? Tradutor.Id(p.Variable.Name.TrimStart('@')) + " => " + valor : valor);
                }
                Procedimento(Tradutor.NomeObjeto(nome), string.Join(", ", args));
                if (spec.Variable != null) Var(spec.Variable.Name).Valor = Ajustar(0, Var(spec.Variable.Name));
                if (!rpc) { Antes(); r.ReturnStatus(0); Done(0xFE, 0xE0, 0, false); }
                return;
            default: throw new ErroSql(2812, "EXEC não suportado: " + Tradutor.Texto(spec));
        }
    }

    void SpExecuteSql(IList<ExecuteParameter> ps)
    {
        if (ps.Count == 0) throw new ErroSql(201, "Procedure or function 'sp_executesql' expects parameter '@statement'.");
        string sql = Convert.ToString(Avaliar(ps[0].ParameterValue), CultureInfo.InvariantCulture);
        var novas = new Dictionary<string, Variavel>(StringComparer.OrdinalIgnoreCase);
        if (ps.Count > 1)
        {
            string decl = Convert.ToString(Avaliar(ps[1].ParameterValue), CultureInfo.InvariantCulture);
            var arv = new TSql160Parser(true).Parse(new StringReader("DECLARE " + decl), out var erros);
            if (erros.Count == 0 && ((TSqlScript)arv).Batches[0].Statements[0] is DeclareVariableStatement dv)
                foreach (var d in dv.Declarations) novas[d.VariableName.Value] = NovaVariavel(d.DataType);
            int pos = 0; var nomes = novas.Keys.ToList();
            foreach (var p in ps.Skip(2))
            {
                string n = p.Variable?.Name ?? (pos < nomes.Count ? nomes[pos] : null); pos++;
                if (n == null) continue;
                if (!novas.TryGetValue(n, out var v)) novas[n] = v = new Variavel(null, null);
                v.Valor = Ajustar(Avaliar(p.ParameterValue), v);
            }
        }
        var salvas = vars;
        ExecutarLote(sql, novas);
        vars = salvas;
    }

    /// <summary>Chama uma função do esquema dbo (procedimento do SQL Server): SELECT * FROM dbo.p(...).</summary>
    void Procedimento(string funcao, string args)
    {
        funcaoTabela = funcao;
        Pg("SELECT * FROM " + funcao + "(" + args + ")", 0xC1, null, true);
    }

    /// <summary>RPC por nome (CommandType.StoredProcedure) com parâmetros nomeados.</summary>
    public void ExecutarProcRpc(string proc, List<Variavel> posicionais, List<(string, Variavel)> nomeados)
    {
        vars = new Dictionary<string, Variavel>(StringComparer.OrdinalIgnoreCase);
        try
        {
            var partes = proc.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).Where(p => p.Length > 0).ToList();
            var nome = new SchemaObjectName();
            if (partes.Count > 1) nome.Identifiers.Add(new Identifier { Value = partes[^2] });
            nome.Identifiers.Add(new Identifier { Value = partes[^1] });
            NovoTradutor();
            var args = new List<string>();
            foreach (var v in posicionais) { parametros.Add(v); args.Add("$" + parametros.Count); }
            foreach (var (n, v) in nomeados)
            {
                if (v.Saida && v.Valor == null) continue;
                parametros.Add(v);
                args.Add(Tradutor.Id(n.TrimStart('@')) + " => $" + parametros.Count);
            }
            Procedimento(Tradutor.NomeObjeto(nome), string.Join(", ", args));
        }
        catch (Exception e) { Erro(Converter(e)); }
    }

    // ---------------- execução no PostgreSQL ----------------
    /// <summary>Executa uma instrução no PostgreSQL. Com <paramref name="consumidor"/> o resultado não vai ao cliente.</summary>
    void Pg(string sql, int cmd, Action<ConjuntoResultado> consumidor = null, bool procedimento = false)
    {
        string funcao = funcaoTabela; funcaoTabela = null;
        var pars = parametros ?? new List<Variavel>();
        Log.Debug("  pg: " + sql + (pars.Count > 0 ? "  -- " + string.Join(", ", pars.Select(p => p.Valor ?? "NULL")) : ""));
        bool savepoint = s.EmTransacao;
        ConjuntoResultado cr = null; long linhas = -1;
        // Num procedimento, as linhas afetadas lá dentro (o que o SQL Server somaria) vêm das estatísticas da transação.
        bool transacaoPropria = procedimento && !s.EmTransacao;
        long antes = 0;
        if (transacaoPropria) new NpgsqlCommand("BEGIN", s.Pg).ExecuteNonQuery();
        if (procedimento) antes = TuplasAfetadas();   // (no PostgreSQL 15 os contadores "xact" podem trazer transações anteriores)
        for (int tentativa = 0; ; tentativa++)
        {
            if (savepoint) new NpgsqlCommand("SAVEPOINT tds_instrucao", s.Pg).ExecuteNonQuery();
            try
            {
                using var c = s.Comando(sql);
                foreach (var p in pars)
                {
                    var np = new NpgsqlParameter { Value = p.Valor ?? DBNull.Value };
                    np.NpgsqlDbType = p.Tipo ?? (tentativa == 0 ? NpgsqlDbType.Unknown : NpgsqlDbType.Text);
                    c.Parameters.Add(np);
                }
                using (var rd = c.ExecuteReader())
                {
                    var campos = ConjuntoResultado.Campos(rd);
                    bool vazio = rd.FieldCount == 0 || (rd.FieldCount == 1 && campos.Count == 1 && campos[0].TipoOid == 2278);
                    if (!vazio) cr = ConjuntoResultado.Ler(rd);
                    else while (rd.Read()) { }
                    linhas = rd.RecordsAffected;
                }
                if (savepoint) new NpgsqlCommand("RELEASE SAVEPOINT tds_instrucao", s.Pg).ExecuteNonQuery();
                break;
            }
            catch (Exception e)
            {
                if (savepoint) new NpgsqlCommand("ROLLBACK TO SAVEPOINT tds_instrucao", s.Pg).ExecuteNonQuery();
                if (e is PostgresException pe && pe.SqlState == "42P18" && tentativa == 0)   // tipo de parâmetro indeterminado: tenta como text
                {
                    if (transacaoPropria) { new NpgsqlCommand("ROLLBACK", s.Pg).ExecuteNonQuery(); new NpgsqlCommand("BEGIN", s.Pg).ExecuteNonQuery(); }
                    continue;
                }
                if (transacaoPropria) try { new NpgsqlCommand("ROLLBACK", s.Pg).ExecuteNonQuery(); } catch { }
                throw;
            }
        }
        if (procedimento)
        {
            linhas = TuplasAfetadas() - antes;
            if (transacaoPropria) new NpgsqlCommand("COMMIT", s.Pg).ExecuteNonQuery();
        }
        s.DespejarAvisos(this);
        if (cr != null)
        {
            cr.DefinirColunas((tabela, atributo, nome) => tabela != 0 ? Dominio(tabela, atributo) : funcao != null ? DominioFuncao(funcao, nome) : null);
            ultimaContagem = cr.Linhas.Count;
            if (consumidor != null) { consumidor(cr); return; }
            Antes();
            cr.EscreverMetadados(r);
            cr.EscreverLinhas(r);
            Done(TokenInstrucao == 0xFD && procedimento ? (byte)0xFF : TokenInstrucao, 0xC1, cr.Linhas.Count, true);
        }
        else
        {
            if (consumidor != null) { consumidor(new ConjuntoResultado()); return; }
            ultimaContagem = Math.Max(linhas, 0);
            bool dml = cmd is 0xC3 or 0xC4 or 0xC5 && linhas >= 0;
            if (!procedimento) Done(TokenInstrucao, cmd, linhas, dml);
            else if (linhas > 0) Done(0xFF, 0xC5, linhas, true);
        }
    }

    public void Aviso(string msg) { Antes(); r.Erro(0, 0, msg, info: true); }

    long TuplasAfetadas() => Convert.ToInt64(new NpgsqlCommand(
        "SELECT coalesce(sum(n_tup_ins + n_tup_upd + n_tup_del), 0) FROM pg_stat_xact_user_tables", s.Pg).ExecuteScalar());

    static readonly ConcurrentDictionary<(string, string), Dictionary<string, string>> dominiosFuncao = new();

    /// <summary>Domínios dbo.bit/dbo.tinyint das colunas de saída de uma função (RETURNS TABLE, OUT ou SETOF tipo composto).</summary>
    string DominioFuncao(string funcao, string coluna)
    {
        var mapa = dominiosFuncao.GetOrAdd((s.Banco, funcao), _ =>
        {
            var m = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var partes = funcao.Split('.');
            string esquema = partes[0].Trim('"'), nome = partes[^1].Trim('"');
            using var c = new NpgsqlCommand(
                "SELECT u.n, t.typname FROM pg_proc p JOIN pg_namespace pn ON pn.oid = p.pronamespace " +
                "CROSS JOIN LATERAL unnest(p.proallargtypes, p.proargmodes, p.proargnames) AS u(tp, modo, n) " +
                "JOIN pg_type t ON t.oid = u.tp JOIN pg_namespace tn ON tn.oid = t.typnamespace " +
                "WHERE pn.nspname = $1 AND p.proname = $2 AND u.modo IN ('o', 't', 'b') AND tn.nspname = 'dbo' AND t.typname IN ('bit', 'tinyint') " +
                "UNION ALL SELECT a.attname::text, t.typname FROM pg_proc p JOIN pg_namespace pn ON pn.oid = p.pronamespace " +
                "JOIN pg_type rt ON rt.oid = p.prorettype JOIN pg_attribute a ON a.attrelid = rt.typrelid AND a.attnum > 0 " +
                "JOIN pg_type t ON t.oid = a.atttypid JOIN pg_namespace tn ON tn.oid = t.typnamespace " +
                "WHERE pn.nspname = $1 AND p.proname = $2 AND rt.typrelid <> 0 AND tn.nspname = 'dbo' AND t.typname IN ('bit', 'tinyint')", s.Pg);
            c.Parameters.Add(new NpgsqlParameter { Value = esquema, NpgsqlDbType = NpgsqlDbType.Text });
            c.Parameters.Add(new NpgsqlParameter { Value = nome, NpgsqlDbType = NpgsqlDbType.Text });
            using var rd = c.ExecuteReader();
            while (rd.Read()) m[rd.GetString(0)] = rd.GetString(1);
            return m;
        });
        return mapa.TryGetValue(coluna, out var d) ? d : null;
    }

    /// <summary>Domínio (dbo.bit / dbo.tinyint) de uma coluna de tabela, pelo OID da tabela e número do atributo.</summary>
    string Dominio(uint tabela, short atributo)
    {
        var mapa = dominios.GetOrAdd((s.Banco, tabela), _ =>
        {
            var m = new Dictionary<short, string>();
            using var c = new NpgsqlCommand("SELECT a.attnum, t.typname FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid " +
                "JOIN pg_namespace n ON n.oid = t.typnamespace WHERE a.attrelid = $1 AND n.nspname = 'dbo' AND t.typname IN ('bit', 'tinyint')", s.Pg);
            c.Parameters.Add(new NpgsqlParameter { Value = (long)tabela, NpgsqlDbType = NpgsqlDbType.Bigint });
            c.CommandText = c.CommandText.Replace("$1", "$1::oid");
            using var rd = c.ExecuteReader();
            while (rd.Read()) m[rd.GetInt16(0)] = rd.GetString(1);
            return m;
        });
        return mapa.TryGetValue(atributo, out var d) ? d : null;
    }
}
