// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): a sessão SQL de uma conexão TDS.
// PRELOGIN (sem criptografia), LOGIN7, SQLBatch, RPC (sp_executesql e procedimentos por nome), Transaction Manager.
// Cada conexão TDS tem uma conexão PostgreSQL própria; as sessões MARS da conexão a compartilham em série.
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

/// <summary>Uma variável ou parâmetro T-SQL: valor CLR e o tipo com que vai ao PostgreSQL (null = texto de tipo "unknown").</summary>
sealed class Variavel
{
    public NpgsqlDbType? Tipo; public object Valor; public int Tamanho = -1; public bool Saida;
    public Variavel(NpgsqlDbType? tipo, object valor) { Tipo = tipo; Valor = valor; }
}

sealed class Sessao
{
    readonly ConexaoTds con;
    public NpgsqlConnection Pg;
    public string Banco, HostName = "", AppName = "";
    public readonly object Trava = new();
    NpgsqlCommand comandoAtual;
    public bool EmTransacao; long idTransacao;
    public readonly List<string> TemporariasGlobais = new();
    bool marsPedido;
    public bool NoCount;

    public static string BasePg = Environment.GetEnvironmentVariable("BELTARO_PG") is { Length: > 0 } s ? s
        : "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    public Sessao(ConexaoTds con) { this.con = con; }

    public void Cancelar()
    {
        var c = comandoAtual;
        try { c?.Cancel(); } catch { }
    }

    public Resposta Tratar(Mensagem m, Canal canal)
    {
        try
        {
            if ((m.Status & 0x18) != 0 && Pg != null) Reiniciar();
            switch (m.Tipo)
            {
                case 0x12: return PreLogin(m, canal);
                case 0x10: return Login(m, canal);
                case 0x01: return Lote(m);
                case 0x03: return Rpc(m);
                case 0x0E: return Transacao(m);
                default:
                    var r = new Resposta(); r.Erro(0, 20, "Tipo de pacote TDS não suportado: " + m.Tipo); r.Done(0xFD, 2, 0, 0);
                    return r;
            }
        }
        catch (Exception ex)
        {
            Log.Escrever("erro interno: " + ex);
            var r = new Resposta(); r.Erro(50000, 16, ex.Message); r.Done(0xFD, 2, 0, 0);
            return r;
        }
    }

    // ---------------- login ----------------
    Resposta PreLogin(Mensagem m, Canal canal)
    {
        var d = m.Dados; int p = 0;
        while (p < d.Length && d[p] != 0xFF)
        {
            int tok = d[p], off = d[p + 1] << 8 | d[p + 2], len = d[p + 3] << 8 | d[p + 4];
            if (tok == 0x04 && len > 0) marsPedido = d[off] == 1;
            p += 5;
        }
        var opcoes = new List<(byte, byte[])>
        {
            (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (0x01, new byte[] { 0x02 }),   // versão; ENCRYPT_NOT_SUP
            (0x02, new byte[] { 0 }), (0x03, Array.Empty<byte>()), (0x04, new byte[] { (byte)(marsPedido ? 1 : 0) })
        };
        var r = new Resposta();
        int pos = opcoes.Count * 5 + 1;
        foreach (var (t, v) in opcoes) { r.Byte(t); r.Byte((byte)(pos >> 8)); r.Byte((byte)pos); r.Byte(0); r.Byte((byte)v.Length); pos += v.Length; }
        r.Byte(0xFF);
        foreach (var (_, v) in opcoes) r.Bytes(v);
        return r;
    }

    Resposta Login(Mensagem m, Canal canal)
    {
        var d = m.Dados;
        int tamPacote = BitConverter.ToInt32(d, 8);
        string Campo(int pos) { int ib = BitConverter.ToUInt16(d, pos), cch = BitConverter.ToUInt16(d, pos + 2); return Encoding.Unicode.GetString(d, ib, cch * 2); }
        HostName = Campo(36); AppName = Campo(48); Banco = Campo(68);
        if (string.IsNullOrEmpty(Banco)) Banco = "postgres";
        var r = new Resposta();
        try { AbrirPg(); }
        catch (Exception ex)
        {
            r.Erro(4060, 11, "Cannot open database \"" + Banco + "\" requested by the login. The login failed. (" + ex.Message + ")");
            r.Done(0xFD, 2, 0, 0);
            canal.Enviar(r);
            con.Fechar();
            return null;
        }
        if (tamPacote < 512 || tamPacote > 32767) tamPacote = 4096;
        r.EnvChange(1, Banco, "master");
        r.EnvChangeBinario(7, Resposta.Collation, Array.Empty<byte>());
        r.EnvChange(2, "us_english", "");
        r.LoginAck();
        r.EnvChange(4, tamPacote.ToString(), "4096");
        r.Done(0xFD, 0, 0, 0);
        canal.Enviar(r);
        con.TamanhoPacote = tamPacote;
        con.Mars = marsPedido;
        Log.Debug($"login spid={con.Spid} host={HostName} app={AppName} banco={Banco} mars={marsPedido}");
        return null;
    }

    void AbrirPg()
    {
        var csb = new NpgsqlConnectionStringBuilder(BasePg)
        {
            Database = Banco, Pooling = false, SearchPath = "dbo,public", ApplicationName = "tds:" + HostName,
            Timezone = TimeZoneInfo.Local.Id, IncludeErrorDetail = true, CommandTimeout = 0
        };
        Pg = new NpgsqlConnection(csb.ConnectionString);
        Pg.Notice += (_, e) => { lock (avisos) avisos.Add(e.Notice.MessageText); };
        Pg.Open();
        Executor.LimparTemporariasOrfas(Pg);
    }

    /// <summary>sp_reset_connection (conexão devolvida ao pool do cliente): desfaz transação e apaga temporárias.</summary>
    void Reiniciar()
    {
        lock (Trava)
        {
            try { if (EmTransacao) new NpgsqlCommand("ROLLBACK", Pg).ExecuteNonQuery(); } catch { }
            EmTransacao = false; NoCount = false;
            ApagarTemporarias();
            try { new NpgsqlCommand("DISCARD TEMP", Pg).ExecuteNonQuery(); } catch { }
        }
    }

    void ApagarTemporarias()
    {
        foreach (var t in TemporariasGlobais)
            try { new NpgsqlCommand("DROP TABLE IF EXISTS " + t, Pg).ExecuteNonQuery(); } catch { }
        TemporariasGlobais.Clear();
    }

    public void Fechar()
    {
        lock (Trava)
        {
            if (Pg == null) return;
            try { if (EmTransacao) new NpgsqlCommand("ROLLBACK", Pg).ExecuteNonQuery(); } catch { }
            ApagarTemporarias();
            try { Pg.Dispose(); } catch { }
            Pg = null;
        }
    }

    readonly List<string> avisos = new();

    /// <summary>Mensagens RAISE NOTICE do PostgreSQL viram tokens INFO.</summary>
    public void DespejarAvisos(Executor ex)
    {
        List<string> lista;
        lock (avisos) { if (avisos.Count == 0) return; lista = avisos.ToList(); avisos.Clear(); }
        foreach (var a in lista) ex.Aviso(a);
    }

    public NpgsqlCommand Comando(string sql)
    {
        var c = new NpgsqlCommand(sql, Pg);
        comandoAtual = c;
        return c;
    }

    // ---------------- pedidos ----------------
    Resposta Lote(Mensagem m)
    {
        var l = new Leitor(m.Dados); l.PularAllHeaders();
        string sql = l.Ucs2((m.Dados.Length - l.Pos) / 2);
        Log.Debug($"[{con.Spid}] lote: {sql}");
        var r = new Resposta();
        lock (Trava)
        {
            var ex = new Executor(this, r, false);
            ex.ExecutarLote(sql, new Dictionary<string, Variavel>(StringComparer.OrdinalIgnoreCase));
            ex.Finalizar();
        }
        return r;
    }

    Resposta Rpc(Mensagem m)
    {
        var l = new Leitor(m.Dados); l.PularAllHeaders();
        int nomeLen = l.UShort();
        string proc = null; int procId = 0;
        if (nomeLen == 0xFFFF) procId = l.UShort(); else proc = l.Ucs2(nomeLen);
        l.UShort();   // option flags
        var posicionais = new List<Variavel>();
        var nomeados = new List<(string, Variavel)>();
        while (!l.Fim)
        {
            byte b = l.Byte();
            if (b == 0xFF || b == 0x80) break;   // próximo RPC do lote: não suportado
            l.Pos--;
            string nome = l.BVarchar();
            byte status = l.Byte();
            var v = ParametrosRpc.Ler(l);
            v.Saida = (status & 1) != 0;
            if (string.IsNullOrEmpty(nome)) posicionais.Add(v); else nomeados.Add((nome, v));
        }
        var r = new Resposta();
        lock (Trava)
        {
            var ex = new Executor(this, r, true);
            string nomeProc = proc?.Trim().Trim('[', ']');
            if (procId == 10 || (nomeProc != null && nomeProc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)))
            {
                var todos = posicionais.Concat(nomeados.Select(x => x.Item2)).ToList();
                string sql = todos.Count > 0 ? todos[0].Valor as string : "";
                var vars = new Dictionary<string, Variavel>(StringComparer.OrdinalIgnoreCase);
                foreach (var (n, v) in nomeados) if (!n.Equals("@stmt", StringComparison.OrdinalIgnoreCase) && !n.Equals("@params", StringComparison.OrdinalIgnoreCase)) vars[n] = v;
                if (posicionais.Count == 0 && nomeados.Count > 0 && nomeados[0].Item1.Equals("@stmt", StringComparison.OrdinalIgnoreCase)) sql = nomeados[0].Item2.Valor as string;
                Log.Debug($"[{con.Spid}] sp_executesql: {sql} | " + string.Join(", ", vars.Select(kv => kv.Key + "=" + kv.Value.Valor)));
                ex.ExecutarLote(sql ?? "", vars);
            }
            else if (procId != 0) ex.Erro(new ErroSql(2812, "Procedimento de sistema de id " + procId + " não suportado pelo stand-in."));
            else
            {
                Log.Debug($"[{con.Spid}] rpc {proc}: " + string.Join(", ", nomeados.Select(kv => kv.Item1 + "=" + kv.Item2.Valor)));
                ex.ExecutarProcRpc(proc, posicionais, nomeados);
            }
            ex.Finalizar();
        }
        return r;
    }

    Resposta Transacao(Mensagem m)
    {
        var l = new Leitor(m.Dados); l.PularAllHeaders();
        int tipo = l.UShort();
        var r = new Resposta();
        lock (Trava)
        {
            try
            {
                switch (tipo)
                {
                    case 5: Iniciar(r); break;                       // TM_BEGIN_XACT
                    case 7: Terminar(r, true); break;                // TM_COMMIT_XACT
                    case 8: Terminar(r, false); break;               // TM_ROLLBACK_XACT
                    case 9: break;                                   // TM_SAVE_XACT
                    default: throw new ErroSql(50000, "Pedido do Transaction Manager não suportado: " + tipo);
                }
                if ((tipo == 7 || tipo == 8) && !l.Fim)
                {
                    l.BVarchar();
                    if (!l.Fim && (l.Byte() & 1) != 0) Iniciar(r);
                }
                r.Done(0xFD, 0, 0, 0);
            }
            catch (Exception e)
            {
                r.Erro(e is ErroSql es ? es.Numero : 50000, 16, e is PostgresException pe ? pe.MessageText : e.Message);
                r.Done(0xFD, 2, 0, 0);
            }
        }
        return r;
    }

    public void Iniciar(Resposta r)
    {
        if (EmTransacao) return;
        new NpgsqlCommand("BEGIN", Pg).ExecuteNonQuery();
        EmTransacao = true;
        idTransacao++;
        r.EnvChangeBinario(8, BitConverter.GetBytes(idTransacao + ((long)con.Spid << 32)), Array.Empty<byte>());
    }

    public void Terminar(Resposta r, bool confirmar)
    {
        if (!EmTransacao) throw new ErroSql(3902, "The " + (confirmar ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        try { new NpgsqlCommand(confirmar ? "COMMIT" : "ROLLBACK", Pg).ExecuteNonQuery(); }
        finally
        {
            EmTransacao = false;
            r.EnvChangeBinario((byte)(confirmar ? 9 : 10), Array.Empty<byte>(), BitConverter.GetBytes(idTransacao + ((long)con.Spid << 32)));
        }
    }
}

/// <summary>Decodifica os valores de parâmetros de RPC (TYPE_INFO + valor) em valores CLR com tipo do PostgreSQL.</summary>
static class ParametrosRpc
{
    static readonly DateTime Base1900 = new(1900, 1, 1);

    static Encoding Codificacao(byte[] collation)
    {
        int lcid = collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16;
        int cp = lcid switch { 0x0419 => 1251, 0x0408 => 1253, 0x041F => 1254, 0x0411 => 932, 0x0804 => 936, 0x0412 => 949, 0x0404 => 950, _ => 1252 };
        try { return Encoding.GetEncoding(cp); } catch { return Encoding.Latin1; }
    }

    public static Variavel Ler(Leitor l)
    {
        byte tipo = l.Byte();
        switch (tipo)
        {
            // tipos de tamanho fixo
            case 0x30: return new Variavel(NpgsqlDbType.Smallint, (short)l.Byte());
            case 0x32: return new Variavel(NpgsqlDbType.Smallint, (short)l.Byte());
            case 0x34: return new Variavel(NpgsqlDbType.Smallint, (short)l.UShort());
            case 0x38: return new Variavel(NpgsqlDbType.Integer, l.Int());
            case 0x7F: return new Variavel(NpgsqlDbType.Bigint, l.Long());
            case 0x3B: return new Variavel(NpgsqlDbType.Real, BitConverter.ToSingle(l.Bytes(4)));
            case 0x3E: return new Variavel(NpgsqlDbType.Double, BitConverter.ToDouble(l.Bytes(8)));
            case 0x3D: return new Variavel(NpgsqlDbType.Timestamp, DataHora(l.Bytes(8)));
            case 0x3A: return new Variavel(NpgsqlDbType.Timestamp, DataHora(l.Bytes(4)));
            case 0x3C: return new Variavel(NpgsqlDbType.Numeric, Dinheiro(l.Bytes(8)));
            case 0x7A: return new Variavel(NpgsqlDbType.Numeric, Dinheiro(l.Bytes(4)));
            // BYTELEN
            case 0x26:
            {
                l.Byte(); int n = l.Byte();
                return n switch
                {
                    0 => new Variavel(NpgsqlDbType.Integer, null),
                    1 => new Variavel(NpgsqlDbType.Smallint, (short)l.Byte()),
                    2 => new Variavel(NpgsqlDbType.Smallint, (short)l.UShort()),
                    4 => new Variavel(NpgsqlDbType.Integer, l.Int()),
                    _ => new Variavel(NpgsqlDbType.Bigint, l.Long())
                };
            }
            case 0x68: { l.Byte(); int n = l.Byte(); return new Variavel(NpgsqlDbType.Smallint, n == 0 ? null : (short)(l.Byte() != 0 ? 1 : 0)); }
            case 0x6D:
            {
                l.Byte(); int n = l.Byte();
                if (n == 0) return new Variavel(NpgsqlDbType.Double, null);
                return n == 4 ? new Variavel(NpgsqlDbType.Real, BitConverter.ToSingle(l.Bytes(4))) : new Variavel(NpgsqlDbType.Double, BitConverter.ToDouble(l.Bytes(8)));
            }
            case 0x6E: { l.Byte(); int n = l.Byte(); return new Variavel(NpgsqlDbType.Numeric, n == 0 ? null : Dinheiro(l.Bytes(n))); }
            case 0x6F: { l.Byte(); int n = l.Byte(); return new Variavel(NpgsqlDbType.Timestamp, n == 0 ? null : DataHora(l.Bytes(n))); }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
            {
                l.Byte(); l.Byte(); byte escala = l.Byte(); int n = l.Byte();
                if (n == 0) return new Variavel(NpgsqlDbType.Numeric, null);
                bool positivo = l.Byte() == 1;
                var mag = l.Bytes(n - 1);
                var bi = new System.Numerics.BigInteger(mag, isUnsigned: true, isBigEndian: false);
                decimal v = (decimal)bi;
                for (int i = 0; i < escala; i++) v /= 10;
                return new Variavel(NpgsqlDbType.Numeric, positivo ? v : -v);
            }
            case 0x24: { l.Byte(); int n = l.Byte(); return new Variavel(NpgsqlDbType.Uuid, n == 0 ? null : new Guid(l.Bytes(16))); }
            case 0x28: { int n = l.Byte(); return new Variavel(NpgsqlDbType.Date, n == 0 ? null : DateTime.MinValue.AddDays(Dias3(l.Bytes(3)))); }
            case 0x29: case 0x2A: case 0x2B:
            {
                byte escala = l.Byte(); int n = l.Byte();
                var tp = tipo == 0x29 ? NpgsqlDbType.Time : NpgsqlDbType.Timestamp;
                if (n == 0) return new Variavel(tp, null);
                int nt = escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
                var tb = l.Bytes(nt); long unidades = 0;
                for (int i = nt - 1; i >= 0; i--) unidades = unidades << 8 | tb[i];
                long ticks = unidades * (long)Math.Pow(10, 7 - escala);
                if (tipo == 0x29) return new Variavel(tp, new TimeSpan(ticks));
                var dt = DateTime.MinValue.AddDays(Dias3(l.Bytes(3))).AddTicks(ticks);
                if (tipo == 0x2B) { short off = (short)l.UShort(); dt = dt.AddMinutes(off); }
                return new Variavel(tp, dt);
            }
            // USHORTLEN (e PLP quando o tamanho máximo é 0xFFFF)
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
            {
                int max = l.UShort();
                bool texto = tipo != 0xA5 && tipo != 0xAD, unicode = tipo == 0xE7 || tipo == 0xEF;
                byte[] coll = texto ? l.Bytes(5) : null;
                byte[] dados;
                if (max == 0xFFFF) dados = l.Plp();
                else { int n = l.UShort(); dados = n == 0xFFFF ? null : l.Bytes(n); }
                if (!texto) return new Variavel(NpgsqlDbType.Bytea, dados);
                var v = new Variavel(null, dados == null ? null : unicode ? Encoding.Unicode.GetString(dados) : Codificacao(coll).GetString(dados));
                return v;
            }
            // LONGLEN: text, ntext, image
            case 0x23: case 0x63: case 0x22:
            {
                l.Int();
                byte[] coll = tipo != 0x22 ? l.Bytes(5) : null;
                int n = l.Int();
                byte[] dados = n == -1 ? null : l.Bytes(n);
                if (tipo == 0x22) return new Variavel(NpgsqlDbType.Bytea, dados);
                return new Variavel(null, dados == null ? null : tipo == 0x63 ? Encoding.Unicode.GetString(dados) : Codificacao(coll).GetString(dados));
            }
            case 0xF1:   // xml
            {
                if (l.Byte() != 0) { l.BVarchar(); l.BVarchar(); l.UsVarchar(); }
                var dados = l.Plp();
                return new Variavel(null, dados == null ? null : Encoding.Unicode.GetString(dados).TrimStart('\uFEFF'));
            }
            default: throw new ErroSql(8009, "Tipo de parâmetro TDS não suportado pelo stand-in: 0x" + tipo.ToString("X2"));
        }
    }

    static int Dias3(byte[] b) => b[0] | b[1] << 8 | b[2] << 16;

    static DateTime DataHora(byte[] b)
    {
        if (b.Length == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
        int dias = BitConverter.ToInt32(b, 0); uint t = BitConverter.ToUInt32(b, 4);
        return Base1900.AddDays(dias).AddTicks((long)Math.Round(t * (TimeSpan.TicksPerSecond / 300.0) / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
    }

    static decimal Dinheiro(byte[] b)
    {
        long v = b.Length == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
        return v / 10000m;
    }
}
