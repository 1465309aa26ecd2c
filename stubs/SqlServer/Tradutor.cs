// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): tradução T-SQL → PostgreSQL.
// O ScriptDom analisa o T-SQL; aqui cada nó suportado da árvore é reescrito como SQL do PostgreSQL
// (objetos no esquema dbo, nomes em minúsculas, dicas de tabela descartadas, TOP → LIMIT, ISNULL → COALESCE...).
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>Erro devolvido ao cliente como token ERROR (número, classe e texto como no SQL Server).</summary>
sealed class ErroSql : Exception
{
    public readonly int Numero; public readonly byte Classe;
    public ErroSql(int numero, string msg, byte classe = 16) : base(msg) { Numero = numero; Classe = classe; }
}

sealed class Tradutor
{
    /// <summary>Troca uma variável T-SQL (@nome) pelo parâmetro posicional do PostgreSQL ($n).</summary>
    readonly Func<string, string> parametro;
    readonly Func<string, string> global;   // @@ROWCOUNT, @@TRANCOUNT... (valor literal já em SQL)
    readonly string hostName;
    StringBuilder sb = new();
    /// <summary>Funções de tabela usadas no FROM (para achar os domínios dbo.bit/dbo.tinyint das colunas delas).</summary>
    public readonly List<string> FuncoesTabela = new();

    public Tradutor(Func<string, string> parametro, Func<string, string> global, string hostName)
    { this.parametro = parametro; this.global = global; this.hostName = hostName; }

    public string Instrucao(TSqlStatement s) { sb = new StringBuilder(); Stmt(s); return sb.ToString(); }
    public string Expressao(ScalarExpression e) { sb = new StringBuilder(); Expr(e); return sb.ToString(); }
    public string Condicao(BooleanExpression b) { sb = new StringBuilder(); Bool(b); return sb.ToString(); }
    public string Consulta(QueryExpression q) { sb = new StringBuilder(); Query(q, true); return sb.ToString(); }

    void W(string s) => sb.Append(s);
    static ErroSql NaoSuportado(TSqlFragment f) =>
        new(102, "Construção T-SQL não suportada pelo stand-in: " + f.GetType().Name + " [" + Texto(f) + "]", 15);
    public static string Texto(TSqlFragment f)
    {
        if (f?.ScriptTokenStream == null || f.FirstTokenIndex < 0) return f?.GetType().Name;
        var t = new StringBuilder();
        for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) t.Append(f.ScriptTokenStream[i].Text);
        return t.ToString();
    }

    // ---------------- nomes ----------------
    public static string Id(string nome) => "\"" + nome.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    public static string Id(Identifier i) => Id(i.Value);

    /// <summary>Nome de tabela/função: dbo.X, DBO.X e X são dbo.x; ##X é tempdb.x (global); #X é pg_temp.x.</summary>
    public static string NomeObjeto(SchemaObjectName n, bool qualificarDbo = true)
    {
        string nome = n.BaseIdentifier.Value;
        if (nome.StartsWith("##")) return "tempdb." + Id(nome[2..]);
        if (nome.StartsWith("#")) return "pg_temp." + Id(nome[1..]);
        string esquema = n.SchemaIdentifier?.Value;
        if (string.IsNullOrEmpty(esquema)) return qualificarDbo ? "dbo." + Id(nome) : Id(nome);
        return (esquema.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? "dbo" : Id(esquema)) + "." + Id(nome);
    }

    // ---------------- instruções ----------------
    void Stmt(TSqlStatement s)
    {
        switch (s)
        {
            case SelectStatement sel:
                if (sel.Into != null)
                {
                    W("CREATE " + (sel.Into.BaseIdentifier.Value.StartsWith("#") && !sel.Into.BaseIdentifier.Value.StartsWith("##") ? "TEMP " : "") + "TABLE ");
                    W(sel.Into.BaseIdentifier.Value.StartsWith("#") && !sel.Into.BaseIdentifier.Value.StartsWith("##") ? Id(sel.Into.BaseIdentifier.Value[1..]) : NomeObjeto(sel.Into));
                    W(" AS ");
                }
                Ctes(sel.WithCtesAndXmlNamespaces);
                Query(sel.QueryExpression, true);
                break;
            case InsertStatement ins: Insert(ins); break;
            case UpdateStatement up: Update(up.UpdateSpecification, up.WithCtesAndXmlNamespaces); break;
            case DeleteStatement del: Delete(del.DeleteSpecification, del.WithCtesAndXmlNamespaces); break;
            case CreateTableStatement ct: CreateTable(ct); break;
            case DropTableStatement dt:
                W("DROP TABLE " + (dt.IsIfExists ? "IF EXISTS " : ""));
                W(string.Join(", ", dt.Objects.Select(o => NomeObjeto(o))));
                break;
            case TruncateTableStatement tt: W("TRUNCATE TABLE " + NomeObjeto(tt.TableName)); break;
            default: throw NaoSuportado(s);
        }
    }

    void Ctes(WithCtesAndXmlNamespaces w)
    {
        if (w == null || w.CommonTableExpressions.Count == 0) return;
        W("WITH ");
        for (int i = 0; i < w.CommonTableExpressions.Count; i++)
        {
            var c = w.CommonTableExpressions[i];
            if (i > 0) W(", ");
            W(Id(c.ExpressionName));
            if (c.Columns.Count > 0) W(" (" + string.Join(", ", c.Columns.Select(Id)) + ")");
            W(" AS (");
            Query(c.QueryExpression, false);
            W(")");
        }
        W(" ");
    }

    void Insert(InsertStatement ins)
    {
        var sp = ins.InsertSpecification;
        Ctes(ins.WithCtesAndXmlNamespaces);
        W("INSERT INTO ");
        if (sp.Target is NamedTableReference nt) W(NomeObjeto(nt.SchemaObject)); else throw NaoSuportado(sp.Target);
        if (sp.Columns.Count > 0) W(" (" + string.Join(", ", sp.Columns.Select(c => Id(c.MultiPartIdentifier.Identifiers.Last()))) + ")");
        switch (sp.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues: W(" DEFAULT VALUES"); break;
            case ValuesInsertSource v:
                W(" VALUES ");
                for (int i = 0; i < v.RowValues.Count; i++)
                {
                    if (i > 0) W(", ");
                    W("("); Lista(v.RowValues[i].ColumnValues); W(")");
                }
                break;
            case SelectInsertSource s: W(" "); Query(s.Select, true); break;
            default: throw NaoSuportado(sp.InsertSource);
        }
    }

    /// <summary>UPDATE/DELETE com FROM: o alvo que é apelido de uma tabela do FROM vira a tabela com o apelido.</summary>
    (string alvo, List<TableReference> resto) AlvoEFrom(TableReference target, FromClause from, List<BooleanExpression> conds)
    {
        var resto = new List<TableReference>();
        foreach (var t in from?.TableReferences ?? (IList<TableReference>)Array.Empty<TableReference>()) Achatar(t, resto, conds);
        if (target is not NamedTableReference nt) throw NaoSuportado(target);
        if (nt.SchemaObject.SchemaIdentifier == null && from != null)
        {
            string nome = nt.SchemaObject.BaseIdentifier.Value;
            foreach (var tr in resto)
            {
                if (tr is NamedTableReference n2 && (n2.Alias?.Value ?? n2.SchemaObject.BaseIdentifier.Value).Equals(nome, StringComparison.OrdinalIgnoreCase))
                {
                    resto.Remove(tr);
                    return (NomeObjeto(n2.SchemaObject) + (n2.Alias != null ? " AS " + Id(n2.Alias) : ""), resto);
                }
            }
        }
        if (from != null)   // o alvo aparece no FROM sem apelido (UPDATE T SET ... FROM T JOIN ...)
            foreach (var tr in resto)
                if (tr is NamedTableReference n3 && n3.Alias == null && NomeObjeto(n3.SchemaObject) == NomeObjeto(nt.SchemaObject))
                { resto.Remove(tr); break; }
        return (NomeObjeto(nt.SchemaObject) + (nt.Alias != null ? " AS " + Id(nt.Alias) : ""), resto);
    }

    void Update(UpdateSpecification u, WithCtesAndXmlNamespaces ctes)
    {
        if (u.TopRowFilter != null) throw NaoSuportado(u.TopRowFilter);
        Ctes(ctes);
        var conds = new List<BooleanExpression>();
        var (alvo, resto) = AlvoEFrom(u.Target, u.FromClause, conds);
        W("UPDATE " + alvo + " SET ");
        for (int i = 0; i < u.SetClauses.Count; i++)
        {
            if (i > 0) W(", ");
            if (u.SetClauses[i] is not AssignmentSetClause a || a.Column == null) throw NaoSuportado(u.SetClauses[i]);
            var col = Id(a.Column.MultiPartIdentifier.Identifiers.Last());
            W(col + " = ");
            if (a.AssignmentKind != AssignmentKind.Equals) { W(col + Operador(a.AssignmentKind) + "("); Expr(a.NewValue); W(")"); }
            else Expr(a.NewValue);
        }
        // o FROM restante (as INNER JOINs já viraram lista; suas condições vão para o WHERE)
        if (resto.Count > 0)
        {
            W(" FROM ");
            for (int i = 0; i < resto.Count; i++) { if (i > 0) W(", "); Tabela(resto[i]); }
        }
        Onde(u.WhereClause, conds);
    }

    void Delete(DeleteSpecification d, WithCtesAndXmlNamespaces ctes)
    {
        if (d.TopRowFilter != null) throw NaoSuportado(d.TopRowFilter);
        Ctes(ctes);
        var conds = new List<BooleanExpression>();
        var (alvo, resto) = AlvoEFrom(d.Target, d.FromClause, conds);
        W("DELETE FROM " + alvo);
        if (resto.Count > 0)
        {
            W(" USING ");
            for (int i = 0; i < resto.Count; i++) { if (i > 0) W(", "); Tabela(resto[i]); }
        }
        Onde(d.WhereClause, conds);
    }

    /// <summary>Em UPDATE ... FROM / DELETE ... USING as INNER JOINs viram lista + condições no WHERE.</summary>
    static void Achatar(TableReference t, List<TableReference> lista, List<BooleanExpression> conds)
    {
        if (t is QualifiedJoin q && q.QualifiedJoinType == QualifiedJoinType.Inner)
        {
            Achatar(q.FirstTableReference, lista, conds);
            Achatar(q.SecondTableReference, lista, conds);
            conds.Add(q.SearchCondition);
        }
        else lista.Add(t);
    }

    void Onde(WhereClause w, List<BooleanExpression> extras)
    {
        var todas = new List<BooleanExpression>(extras);
        if (w?.SearchCondition != null) todas.Add(w.SearchCondition);
        if (w?.Cursor != null) throw NaoSuportado(w);
        if (todas.Count == 0) return;
        W(" WHERE ");
        for (int i = 0; i < todas.Count; i++) { if (i > 0) W(" AND "); W("("); Bool(todas[i]); W(")"); }
    }

    static string Operador(AssignmentKind k) => k switch
    {
        AssignmentKind.AddEquals => " + ", AssignmentKind.SubtractEquals => " - ", AssignmentKind.MultiplyEquals => " * ",
        AssignmentKind.DivideEquals => " / ", AssignmentKind.ModEquals => " % ", _ => " = "
    };

    void CreateTable(CreateTableStatement ct)
    {
        string nome = ct.SchemaObjectName.BaseIdentifier.Value;
        bool local = nome.StartsWith("#") && !nome.StartsWith("##");
        W(local ? "CREATE TEMP TABLE " + Id(nome[1..]) : "CREATE TABLE " + NomeObjeto(ct.SchemaObjectName));
        W(" (");
        var def = ct.Definition; bool primeiro = true;
        foreach (var c in def.ColumnDefinitions)
        {
            if (!primeiro) W(", "); primeiro = false;
            W(Id(c.ColumnIdentifier) + " ");
            if (c.ComputedColumnExpression != null) throw NaoSuportado(c);
            W(TipoPg(c.DataType, true));
            if (c.IdentityOptions != null) W(" GENERATED BY DEFAULT AS IDENTITY");
            foreach (var k in c.Constraints)
            {
                if (k is NullableConstraintDefinition n) W(n.Nullable ? " NULL" : " NOT NULL");
                else if (k is UniqueConstraintDefinition u) W(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
            }
            if (c.DefaultConstraint != null) { W(" DEFAULT "); Expr(c.DefaultConstraint.Expression); }
        }
        foreach (var k in def.TableConstraints)
        {
            if (k is UniqueConstraintDefinition u)
            {
                W(", " + (u.IsPrimaryKey ? "PRIMARY KEY" : "UNIQUE") + " (" + string.Join(", ", u.Columns.Select(c => Id(c.Column.MultiPartIdentifier.Identifiers.Last()))) + ")");
            }
        }
        W(")");
    }

    /// <summary>Tipo T-SQL → tipo PostgreSQL. Em tabelas BIT/TINYINT usam os domínios dbo.bit/dbo.tinyint.</summary>
    public static string TipoPg(DataTypeReference t, bool emTabela = false)
    {
        if (t is not SqlDataTypeReference s)
        {
            var nome = (t as UserDataTypeReference)?.Name.BaseIdentifier.Value.ToLowerInvariant() ?? "text";
            return nome switch { "sysname" => "varchar(128)", _ => nome };
        }
        string P(int i) => s.Parameters.Count > i ? s.Parameters[i].Value : null;
        bool max = s.Parameters.Count > 0 && s.Parameters[0] is MaxLiteral;
        switch (s.SqlDataTypeOption)
        {
            case SqlDataTypeOption.Int: return "integer";
            case SqlDataTypeOption.BigInt: return "bigint";
            case SqlDataTypeOption.SmallInt: return "smallint";
            case SqlDataTypeOption.TinyInt: return emTabela ? "dbo.tinyint" : "smallint";
            case SqlDataTypeOption.Bit: return emTabela ? "dbo.bit" : "boolean";
            case SqlDataTypeOption.Decimal:
            case SqlDataTypeOption.Numeric:
                return P(0) == null ? "numeric(18,0)" : "numeric(" + P(0) + "," + (P(1) ?? "0") + ")";
            case SqlDataTypeOption.Money: return "numeric(19,4)";
            case SqlDataTypeOption.SmallMoney: return "numeric(10,4)";
            case SqlDataTypeOption.Float: return "double precision";
            case SqlDataTypeOption.Real: return "real";
            case SqlDataTypeOption.Char:
            case SqlDataTypeOption.NChar: return "char(" + (P(0) ?? "1") + ")";
            case SqlDataTypeOption.VarChar:
            case SqlDataTypeOption.NVarChar: return max ? "text" : P(0) == null ? (emTabela ? "varchar(1)" : "varchar") : "varchar(" + P(0) + ")";
            case SqlDataTypeOption.Text:
            case SqlDataTypeOption.NText: return "text";
            case SqlDataTypeOption.DateTime:
            case SqlDataTypeOption.SmallDateTime:
            case SqlDataTypeOption.DateTime2: return "timestamp";
            case SqlDataTypeOption.DateTimeOffset: return "timestamptz";
            case SqlDataTypeOption.Date: return "date";
            case SqlDataTypeOption.Time: return "time";
            case SqlDataTypeOption.Binary:
            case SqlDataTypeOption.VarBinary:
            case SqlDataTypeOption.Image:
            case SqlDataTypeOption.Timestamp:
            case SqlDataTypeOption.Rowversion: return "bytea";
            case SqlDataTypeOption.UniqueIdentifier: return "uuid";
            case SqlDataTypeOption.Sql_Variant: return "text";
            default: return s.SqlDataTypeOption.ToString().ToLowerInvariant();
        }
    }

    static bool TipoTexto(DataTypeReference t) => t is SqlDataTypeReference s && s.SqlDataTypeOption is
        SqlDataTypeOption.Char or SqlDataTypeOption.NChar or SqlDataTypeOption.VarChar or SqlDataTypeOption.NVarChar
        or SqlDataTypeOption.Text or SqlDataTypeOption.NText;
    static bool TipoData(DataTypeReference t) => t is SqlDataTypeReference s && s.SqlDataTypeOption is
        SqlDataTypeOption.DateTime or SqlDataTypeOption.SmallDateTime or SqlDataTypeOption.DateTime2 or SqlDataTypeOption.Date;

    // ---------------- consultas ----------------
    void Query(QueryExpression q, bool topo)
    {
        switch (q)
        {
            case QuerySpecification qs: Especificacao(qs, topo); break;
            case QueryParenthesisExpression p:
                W("("); Query(p.QueryExpression, false); W(")");
                OrdemELimite(p.OrderByClause, null, p.OffsetClause);
                break;
            case BinaryQueryExpression b:
                W("("); Query(b.FirstQueryExpression, false); W(") ");
                W(b.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => "UNION", BinaryQueryExpressionType.Except => "EXCEPT", _ => "INTERSECT"
                });
                W(b.All ? " ALL (" : " (");
                Query(b.SecondQueryExpression, false); W(")");
                OrdemELimite(b.OrderByClause, null, b.OffsetClause);
                break;
            default: throw NaoSuportado(q);
        }
    }

    void Especificacao(QuerySpecification q, bool topo)
    {
        W("SELECT ");
        if (q.UniqueRowFilter == UniqueRowFilter.Distinct) W("DISTINCT ");
        for (int i = 0; i < q.SelectElements.Count; i++)
        {
            if (i > 0) W(", ");
            switch (q.SelectElements[i])
            {
                case SelectStarExpression st:
                    if (st.Qualifier != null) W(string.Join(".", st.Qualifier.Identifiers.Select(Id)) + ".");
                    W("*");
                    break;
                case SelectScalarExpression se:
                    Expr(se.Expression);
                    if (se.ColumnName != null) W(" AS " + Id(se.ColumnName.Value));
                    else if (topo && SemParenteses(se.Expression) is not ColumnReferenceExpression) W(" AS \"?column?\"");
                    break;
                case SelectSetVariable sv:   // SELECT @v = expr: o executor atribui a partir desta coluna
                    Expr(sv.Expression);
                    break;
                default: throw NaoSuportado(q.SelectElements[i]);
            }
        }
        if (q.FromClause != null)
        {
            W(" FROM ");
            for (int i = 0; i < q.FromClause.TableReferences.Count; i++) { if (i > 0) W(", "); Tabela(q.FromClause.TableReferences[i]); }
        }
        if (q.WhereClause != null) { W(" WHERE "); Bool(q.WhereClause.SearchCondition); }
        if (q.GroupByClause != null)
        {
            W(" GROUP BY ");
            for (int i = 0; i < q.GroupByClause.GroupingSpecifications.Count; i++)
            {
                if (i > 0) W(", ");
                if (q.GroupByClause.GroupingSpecifications[i] is ExpressionGroupingSpecification g) Expr(g.Expression);
                else throw NaoSuportado(q.GroupByClause);
            }
        }
        if (q.HavingClause != null) { W(" HAVING "); Bool(q.HavingClause.SearchCondition); }
        OrdemELimite(q.OrderByClause, q.TopRowFilter, q.OffsetClause);
    }

    static ScalarExpression SemParenteses(ScalarExpression e) => e is ParenthesisExpression p ? SemParenteses(p.Expression) : e;

    void OrdemELimite(OrderByClause ob, TopRowFilter top, OffsetClause off)
    {
        if (ob != null)
        {
            W(" ORDER BY ");
            for (int i = 0; i < ob.OrderByElements.Count; i++)
            {
                if (i > 0) W(", ");
                var e = ob.OrderByElements[i];
                Expr(e.Expression);
                if (e.SortOrder == SortOrder.Descending) W(" DESC NULLS LAST"); else W(" ASC NULLS FIRST");
            }
        }
        if (top != null && !top.Percent) { W(" LIMIT "); Expr(top.Expression); }
        if (off != null)
        {
            W(" OFFSET "); Expr(off.OffsetExpression);
            if (off.FetchExpression != null) { W(" LIMIT "); Expr(off.FetchExpression); }
        }
    }

    void Tabela(TableReference t)
    {
        switch (t)
        {
            case NamedTableReference n:
                W(NomeObjeto(n.SchemaObject));
                if (n.Alias != null) W(" AS " + Id(n.Alias));
                break;
            case QualifiedJoin q:
                Tabela(q.FirstTableReference);
                W(q.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => " INNER JOIN ", QualifiedJoinType.LeftOuter => " LEFT JOIN ",
                    QualifiedJoinType.RightOuter => " RIGHT JOIN ", _ => " FULL JOIN "
                });
                Tabela(q.SecondTableReference);
                W(" ON "); Bool(q.SearchCondition);
                break;
            case UnqualifiedJoin u:
                Tabela(u.FirstTableReference);
                switch (u.UnqualifiedJoinType)
                {
                    case UnqualifiedJoinType.CrossJoin: W(" CROSS JOIN "); Tabela(u.SecondTableReference); break;
                    case UnqualifiedJoinType.CrossApply: W(" CROSS JOIN LATERAL "); Tabela(u.SecondTableReference); break;
                    default: W(" LEFT JOIN LATERAL "); Tabela(u.SecondTableReference); W(" ON TRUE"); break;
                }
                break;
            case JoinParenthesisTableReference jp: W("("); Tabela(jp.Join); W(")"); break;
            case QueryDerivedTable d:
                W("("); Query(d.QueryExpression, false); W(")");
                W(" AS " + Id(d.Alias));
                if (d.Columns.Count > 0) W(" (" + string.Join(", ", d.Columns.Select(Id)) + ")");
                break;
            case SchemaObjectFunctionTableReference f:
                FuncoesTabela.Add(NomeObjeto(f.SchemaObject));
                W(NomeObjeto(f.SchemaObject) + "("); Lista(f.Parameters); W(")");
                if (f.Alias != null) W(" AS " + Id(f.Alias));
                if (f.Columns.Count > 0) W(" (" + string.Join(", ", f.Columns.Select(Id)) + ")");
                break;
            case GlobalFunctionTableReference gf:
                W(gf.Name.Value.ToLowerInvariant() + "("); Lista(gf.Parameters); W(")");
                if (gf.Alias != null) W(" AS " + Id(gf.Alias));
                break;
            case InlineDerivedTable v:
                W("(VALUES ");
                for (int i = 0; i < v.RowValues.Count; i++) { if (i > 0) W(", "); W("("); Lista(v.RowValues[i].ColumnValues); W(")"); }
                W(") AS " + Id(v.Alias));
                if (v.Columns.Count > 0) W(" (" + string.Join(", ", v.Columns.Select(Id)) + ")");
                break;
            default: throw NaoSuportado(t);
        }
    }

    void Lista(IEnumerable<ScalarExpression> es)
    {
        bool p = true;
        foreach (var e in es) { if (!p) W(", "); p = false; Expr(e); }
    }

    // ---------------- expressões ----------------
    void Expr(ScalarExpression e)
    {
        switch (e)
        {
            case null: W("NULL"); break;
            case ColumnReferenceExpression c:
                if (c.ColumnType == ColumnType.Wildcard) { W(c.MultiPartIdentifier == null ? "*" : string.Join(".", c.MultiPartIdentifier.Identifiers.Select(Id)) + ".*"); break; }
                if (c.ColumnType != ColumnType.Regular) throw NaoSuportado(c);
                var ids = c.MultiPartIdentifier.Identifiers;
                for (int i = 0; i < ids.Count; i++)
                {
                    if (i > 0) W(".");
                    W(i == 0 && ids.Count == 3 && ids[0].Value.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? "dbo" : Id(ids[i]));
                }
                break;
            case VariableReference v: W(parametro(v.Name)); break;
            case GlobalVariableExpression g: W(global(g.Name)); break;
            case IntegerLiteral i: W(i.Value); break;
            case NumericLiteral n: W(n.Value); break;
            case RealLiteral r: W("CAST(" + r.Value + " AS double precision)"); break;
            case MoneyLiteral m: W(m.Value.TrimStart('$')); break;
            case StringLiteral s: W(Literal(s.Value)); break;
            case NullLiteral: W("NULL"); break;
            case DefaultLiteral: W("DEFAULT"); break;
            case BinaryLiteral b: W("'\\x" + b.Value[2..] + "'::bytea"); break;
            case ParenthesisExpression p: W("("); Expr(p.Expression); W(")"); break;
            case UnaryExpression u:
                W(u.UnaryExpressionType switch { UnaryExpressionType.Negative => "-", UnaryExpressionType.BitwiseNot => "~", _ => "+" });
                Expr(u.Expression);
                break;
            case BinaryExpression b: Binaria(b); break;
            case FunctionCall f: Funcao(f); break;
            case LeftFunctionCall l: W("left(CAST("); Expr(l.Parameters[0]); W(" AS text), "); Expr(l.Parameters[1]); W(")"); break;
            case RightFunctionCall r: W("right(CAST("); Expr(r.Parameters[0]); W(" AS text), "); Expr(r.Parameters[1]); W(")"); break;
            case CastCall cc: Conversao(cc.DataType, cc.Parameter, null); break;
            case ConvertCall cv: Conversao(cv.DataType, cv.Parameter, cv.Style); break;
            case TryCastCall tc: Conversao(tc.DataType, tc.Parameter, null); break;
            case TryConvertCall tv: Conversao(tv.DataType, tv.Parameter, tv.Style); break;
            case CoalesceExpression co: W("COALESCE("); Lista(co.Expressions); W(")"); break;
            case NullIfExpression ni: W("NULLIF("); Expr(ni.FirstExpression); W(", "); Expr(ni.SecondExpression); W(")"); break;
            case IIfCall ii: W("(CASE WHEN "); Bool(ii.Predicate); W(" THEN "); Expr(ii.ThenExpression); W(" ELSE "); Expr(ii.ElseExpression); W(" END)"); break;
            case SearchedCaseExpression sc:
                W("(CASE");
                foreach (var w in sc.WhenClauses) { W(" WHEN "); Bool(w.WhenExpression); W(" THEN "); Expr(w.ThenExpression); }
                if (sc.ElseExpression != null) { W(" ELSE "); Expr(sc.ElseExpression); }
                W(" END)");
                break;
            case SimpleCaseExpression sc2:
                W("(CASE "); Expr(sc2.InputExpression);
                foreach (var w in sc2.WhenClauses) { W(" WHEN "); Expr(w.WhenExpression); W(" THEN "); Expr(w.ThenExpression); }
                if (sc2.ElseExpression != null) { W(" ELSE "); Expr(sc2.ElseExpression); }
                W(" END)");
                break;
            case ScalarSubquery sq: W("("); Query(sq.QueryExpression, false); W(")"); break;
            case ParameterlessCall pc:
                W(pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "dbo.getdate()" : "CAST(current_user AS text)");
                break;
            default: throw NaoSuportado(e);
        }
    }

    public static string Literal(string s) => "'" + s.Replace("'", "''") + "'";

    void Binaria(BinaryExpression b)
    {
        string op = b.BinaryExpressionType switch
        {
            BinaryExpressionType.Add => Textual(b.FirstExpression) == true || Textual(b.SecondExpression) == true ? " || " : " + ",
            BinaryExpressionType.Subtract => " - ", BinaryExpressionType.Multiply => " * ", BinaryExpressionType.Divide => " / ",
            BinaryExpressionType.Modulo => " % ", BinaryExpressionType.BitwiseAnd => " & ", BinaryExpressionType.BitwiseOr => " | ",
            _ => " # "
        };
        W("("); Expr(b.FirstExpression); W(op); Expr(b.SecondExpression); W(")");
    }

    /// <summary>A expressão é texto? true/false quando se sabe pela forma; null quando depende do tipo da coluna
    /// (aí o operador + do esquema dbo, text + text, resolve a concatenação no PostgreSQL).</summary>
    static bool? Textual(ScalarExpression e)
    {
        switch (e)
        {
            case StringLiteral: return true;
            case IntegerLiteral or NumericLiteral or RealLiteral or MoneyLiteral: return false;
            case ParenthesisExpression p: return Textual(p.Expression);
            case BinaryExpression b when b.BinaryExpressionType == BinaryExpressionType.Add:
                var x = Textual(b.FirstExpression); var y = Textual(b.SecondExpression);
                return x == true || y == true ? true : x == false && y == false ? false : null;
            case BinaryExpression: return false;
            case CastCall c: return TipoTexto(c.DataType);
            case ConvertCall c: return TipoTexto(c.DataType);
            case LeftFunctionCall or RightFunctionCall: return true;
            case CoalesceExpression co: return co.Expressions.Any(a => Textual(a) == true) ? true : null;
            case SearchedCaseExpression sc: return sc.WhenClauses.Any(w => Textual(w.ThenExpression) == true) || Textual(sc.ElseExpression) == true ? true : null;
            case FunctionCall f:
                switch (f.FunctionName.Value.ToUpperInvariant())
                {
                    case "RTRIM": case "LTRIM": case "TRIM": case "REPLACE": case "REPLICATE": case "SUBSTRING": case "UPPER": case "LOWER":
                    case "HOST_NAME": case "CONCAT": case "STR": case "SPACE": case "CHAR": case "NCHAR": case "DB_NAME": case "STUFF": case "FORMAT":
                        return true;
                    case "ISNULL": return f.Parameters.Any(a => Textual(a) == true) ? true : null;
                    case "LEN": case "COUNT": case "DATALENGTH": case "CHARINDEX": case "ISNUMERIC": case "DATEDIFF": case "YEAR": case "MONTH": case "DAY": case "DATEPART":
                        return false;
                    default: return null;
                }
            default: return null;
        }
    }

    void Conversao(DataTypeReference tipo, ScalarExpression valor, ScalarExpression estilo)
    {
        int? st = estilo is IntegerLiteral il ? int.Parse(il.Value) : null;
        if (TipoTexto(tipo) && st != null && FormatoData(st.Value) is string fmt)
        {
            W("to_char(CAST("); Expr(valor); W(" AS timestamp), '" + fmt + "')");
            return;
        }
        if (TipoData(tipo) && st is 103 or 3) { W("CAST(to_timestamp(CAST("); Expr(valor); W(" AS text), 'DD/MM/YYYY HH24:MI:SS') AS timestamp)"); return; }
        string pg = TipoPg(tipo);
        if (pg == "boolean") { W("(CAST("); Expr(valor); W(" AS numeric) <> 0)"); return; }
        if (TipoTexto(tipo) && tipo is SqlDataTypeReference s && s.Parameters.Count == 0) pg = "varchar(30)";
        W("CAST("); Expr(valor); W(" AS " + pg + ")");
    }

    static string FormatoData(int estilo) => estilo switch
    {
        112 => "YYYYMMDD", 12 => "YYMMDD", 103 => "DD/MM/YYYY", 3 => "DD/MM/YY", 101 => "MM/DD/YYYY", 1 => "MM/DD/YY",
        104 => "DD.MM.YYYY", 105 => "DD-MM-YYYY", 102 => "YYYY.MM.DD", 111 => "YYYY/MM/DD", 23 => "YYYY-MM-DD",
        108 or 8 or 24 => "HH24:MI:SS", 114 => "HH24:MI:SS:MS", 120 or 20 => "YYYY-MM-DD HH24:MI:SS",
        121 or 21 => "YYYY-MM-DD HH24:MI:SS.MS", 126 or 127 => "YYYY-MM-DD\"T\"HH24:MI:SS.MS",
        _ => null
    };

    static string Unidade(string parte) => parte.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" or "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "dow", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second", "millisecond" or "ms" => "millisecond",
        var x => throw new ErroSql(155, "'" + x + "' is not a recognized datepart option.")
    };

    string ParteData(ScalarExpression e) => e switch
    {
        ColumnReferenceExpression c => c.MultiPartIdentifier.Identifiers.Last().Value,
        StringLiteral s => s.Value,
        IdentifierLiteral il => il.Value,
        _ => throw NaoSuportado(e)
    };

    void Funcao(FunctionCall f)
    {
        var ps = f.Parameters;
        string nome = f.FunctionName.Value.ToUpperInvariant();
        if (f.CallTarget != null)
        {
            if (f.CallTarget is not MultiPartIdentifierCallTarget mt) throw NaoSuportado(f);
            var partes = mt.MultiPartIdentifier.Identifiers;
            string esquema = partes.Last().Value.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? "dbo" : Id(partes.Last());
            W(esquema + "." + Id(f.FunctionName) + "("); Lista(ps); W(")");
            return;
        }
        void Args(string pg) { W(pg + "("); Lista(ps); W(")"); }
        void Texto1(string pg) { W(pg + "(CAST("); Expr(ps[0]); W(" AS text)"); foreach (var p in ps.Skip(1)) { W(", "); Expr(p); } W(")"); }
        switch (nome)
        {
            case "ISNULL": W("COALESCE("); Lista(ps); W(")"); return;
            case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": W("dbo.getdate()"); return;
            case "GETUTCDATE": case "SYSUTCDATETIME": W("CAST(timezone('UTC', statement_timestamp()) AS timestamp(3))"); return;
            case "HOST_NAME": W(Literal(hostName ?? "")); return;
            case "LEN": W("char_length(rtrim(CAST("); Expr(ps[0]); W(" AS text)))"); return;
            case "DATALENGTH": W("octet_length("); Expr(ps[0]); W(")"); return;
            case "RTRIM": case "LTRIM": case "UPPER": case "LOWER": case "REVERSE": Texto1(nome.ToLowerInvariant()); return;
            case "TRIM": Texto1("btrim"); return;
            case "REPLACE": Texto1("replace"); return;
            case "SUBSTRING": Texto1("substr"); return;
            case "REPLICATE": Texto1("repeat"); return;
            case "SPACE": W("repeat(' ', "); Expr(ps[0]); W(")"); return;
            case "CHAR": case "NCHAR": Args("chr"); return;
            case "ISNUMERIC": W("dbo.isnumeric(CAST("); Expr(ps[0]); W(" AS text))"); return;
            case "COUNT":
                W("CAST(count(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : ""));
                if (ps.Count == 1 && ps[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard }) W("*"); else Lista(ps);
                W(") AS integer)");
                Sobre(f.OverClause);
                return;
            case "COUNT_BIG": W("count("); if (ps[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard }) W("*"); else Lista(ps); W(")"); Sobre(f.OverClause); return;
            case "CEILING": Args("ceil"); return;
            case "NEWID": W("gen_random_uuid()"); return;
            case "SCOPE_IDENTITY": case "@@IDENTITY": W("lastval()"); return;
            case "DB_NAME": W("CAST(current_database() AS text)"); return;
            case "SUSER_SNAME": case "USER_NAME": case "SUSER_NAME": W("CAST(current_user AS text)"); return;
            case "ROUND" when ps.Count == 3: W("trunc("); Expr(ps[0]); W(", "); Expr(ps[1]); W(")"); return;
            case "DATEADD":
                W("(CAST("); Expr(ps[2]); W(" AS timestamp) + CAST("); Expr(ps[1]);
                W(" AS integer) * interval '1 " + (Unidade(ParteData(ps[0])) is var u && u == "quarter" ? "month' * 3" : u + "'") + ")");
                return;
            case "DATEDIFF":
                W("dbo.datediff('" + Unidade(ParteData(ps[0])) + "', CAST("); Expr(ps[1]); W(" AS timestamp), CAST("); Expr(ps[2]); W(" AS timestamp))");
                return;
            case "DATEPART":
                W("CAST(extract(" + Unidade(ParteData(ps[0])) + " FROM CAST("); Expr(ps[1]); W(" AS timestamp)) AS integer)");
                return;
            case "YEAR": case "MONTH": case "DAY":
                W("CAST(extract(" + nome.ToLowerInvariant() + " FROM CAST("); Expr(ps[0]); W(" AS timestamp)) AS integer)");
                return;
            case "EOMONTH":
                W("CAST(date_trunc('month', CAST("); Expr(ps[0]); W(" AS timestamp)) + interval '1 month' - interval '1 day' AS date)");
                return;
            case "OBJECT_ID": Args("dbo.object_id"); return;
            case "SERVERPROPERTY": Args("dbo.serverproperty"); return;
            case "CHARINDEX": Args("dbo.charindex"); return;
        }
        W(nome.ToLowerInvariant() + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : ""));
        Lista(ps); W(")");
        Sobre(f.OverClause);
    }

    void Sobre(OverClause o)
    {
        if (o == null) return;
        W(" OVER (");
        if (o.Partitions.Count > 0) { W("PARTITION BY "); Lista(o.Partitions); }
        if (o.OrderByClause != null) OrdemELimite(o.OrderByClause, null, null);
        W(")");
    }

    // ---------------- condições ----------------
    void Bool(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                Expr(c.FirstExpression);
                W(c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => " = ", BooleanComparisonType.GreaterThan => " > ", BooleanComparisonType.LessThan => " < ",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => " >= ",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => " <= ",
                    BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => " <> ",
                    _ => throw NaoSuportado(c)
                });
                Expr(c.SecondExpression);
                break;
            case BooleanBinaryExpression bb:
                W("("); Bool(bb.FirstExpression); W(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR "); Bool(bb.SecondExpression); W(")");
                break;
            case BooleanNotExpression n: W("NOT ("); Bool(n.Expression); W(")"); break;
            case BooleanParenthesisExpression p: W("("); Bool(p.Expression); W(")"); break;
            case BooleanIsNullExpression isn: Expr(isn.Expression); W(isn.IsNot ? " IS NOT NULL" : " IS NULL"); break;
            case InPredicate ip:
                Expr(ip.Expression); W(ip.NotDefined ? " NOT IN (" : " IN (");
                if (ip.Subquery != null) Query(ip.Subquery.QueryExpression, false); else Lista(ip.Values);
                W(")");
                break;
            case LikePredicate lk:
                W("CAST("); Expr(lk.FirstExpression); W(" AS text)"); W(lk.NotDefined ? " NOT ILIKE " : " ILIKE "); Expr(lk.SecondExpression);
                if (lk.EscapeExpression != null) { W(" ESCAPE "); Expr(lk.EscapeExpression); }
                break;
            case ExistsPredicate ex: W("EXISTS ("); Query(ex.Subquery.QueryExpression, false); W(")"); break;
            case BooleanTernaryExpression t:
                Expr(t.FirstExpression); W(t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ");
                Expr(t.SecondExpression); W(" AND "); Expr(t.ThirdExpression);
                break;
            default: throw NaoSuportado(b);
        }
    }
}
