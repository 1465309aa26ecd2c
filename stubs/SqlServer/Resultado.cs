// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): resultados com tipos do SQL Server.
// Converte as colunas e linhas lidas do PostgreSQL em COLMETADATA/ROW do TDS
// (int4→INT, int2→SMALLINT, domínios dbo.bit/dbo.tinyint→BIT/TINYINT, numeric→DECIMAL, timestamp/date→DATETIME,
// textos→NVARCHAR (MAX quando longo), bytea→VARBINARY, bool→BIT).
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

enum TipoTds { Bit, TinyInt, SmallInt, Int, BigInt, Decimal, Float, Real, DateTime, NVarChar, VarBinary, Guid }

sealed class ColunaTds
{
    public string Nome; public TipoTds Tipo; public int Tamanho; public byte Precisao, Escala;
    public bool Max => Tamanho < 0;
}

/// <summary>Um conjunto de resultados já lido do PostgreSQL.</summary>
sealed class ConjuntoResultado
{
    public List<ColunaTds> Colunas = new();
    public List<object[]> Linhas = new();

    static readonly System.Reflection.FieldInfo campoRowDescription =
        typeof(NpgsqlDataReader).GetField("RowDescription", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

    /// <summary>Descrições dos campos (RowDescription) do leitor: OID da tabela de origem, nº do atributo, tipo e typmod.
    /// O Npgsql não as expõe sem consultar o catálogo por outra conexão; lê-se por reflexão (Npgsql 10).</summary>
    public static List<Campo> Campos(NpgsqlDataReader r)
    {
        var lista = new List<Campo>();
        var rd = campoRowDescription?.GetValue(r);
        if (rd == null) return lista;
        var tipo = rd.GetType();
        int n = (int)tipo.GetProperty("Count", Bf).GetValue(rd);
        var item = tipo.GetProperty("Item", Bf, null, null, new[] { typeof(int) }, null);
        for (int i = 0; i < n; i++)
        {
            var f = item.GetValue(rd, new object[] { i });
            var tf = f.GetType();
            T P<T>(string nome) => (T)tf.GetProperty(nome, Bf).GetValue(f);
            lista.Add(new Campo(P<string>("Name"), P<uint>("TypeOID"), P<int>("TypeModifier"), P<uint>("TableOID"), P<short>("ColumnAttributeNumber")));
        }
        return lista;
    }
    const System.Reflection.BindingFlags Bf = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>O essencial de um campo da RowDescription (copiado: o Npgsql reaproveita a mensagem).</summary>
    public record struct Campo(string Nome, uint TipoOid, int TypMod, uint TabelaOid, short Atributo);
    public List<Campo> CamposPg = new();

    /// <summary>Lê todas as linhas do leitor (os tipos TDS são decididos depois, com o leitor já fechado).</summary>
    public static ConjuntoResultado Ler(NpgsqlDataReader r)
    {
        var cr = new ConjuntoResultado();
        var campos = Campos(r);
        int n = r.FieldCount;
        for (int i = 0; i < n; i++) cr.CamposPg.Add(i < campos.Count ? campos[i] : new Campo(r.GetName(i), 25, -1, 0, 0));
        while (r.Read())
        {
            var linha = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (r.IsDBNull(i)) { linha[i] = null; continue; }
                linha[i] = cr.CamposPg[i].TipoOid switch
                {
                    1083 or 1266 or 1186 => r.GetValue(i).ToString(),         // time, timetz, interval → texto
                    1184 => r.GetDateTime(i).ToLocalTime(),
                    _ => r.GetValue(i)
                };
            }
            cr.Linhas.Add(linha);
        }
        return cr;
    }

    /// <summary>Decide o tipo TDS de cada coluna; <paramref name="dominio"/> diz o domínio de uma coluna de tabela.</summary>
    public void DefinirColunas(Func<uint, short, string, string> dominio)
    {
        var cr = this; int n = CamposPg.Count;
        for (int i = 0; i < n; i++)
        {
            var f = CamposPg[i];
            var c = new ColunaTds { Nome = f.Nome.StartsWith("?column?") ? "" : f.Nome.ToUpperInvariant() };
            uint oid = f.TipoOid; int typmod = f.TypMod;
            switch (oid)
            {
                case 16: c.Tipo = TipoTds.Bit; break;
                case 21:
                    c.Tipo = TipoTds.SmallInt;
                    var d = dominio(f.TabelaOid, f.Atributo, f.Nome);
                    if (d == "bit") c.Tipo = TipoTds.Bit; else if (d == "tinyint") c.Tipo = TipoTds.TinyInt;
                    break;
                case 23: c.Tipo = TipoTds.Int; break;
                case 20: case 26: c.Tipo = TipoTds.BigInt; break;
                case 700: c.Tipo = TipoTds.Real; break;
                case 701: c.Tipo = TipoTds.Float; break;
                case 1700:
                    c.Tipo = TipoTds.Decimal;
                    if (typmod >= 4) { c.Precisao = (byte)Math.Min(38, ((typmod - 4) >> 16) & 0xFFFF); c.Escala = (byte)((typmod - 4) & 0xFFFF); }
                    else
                    {
                        int esc = 0, inteiros = 1;
                        foreach (var l in cr.Linhas)
                            if (l[i] is decimal v)
                            {
                                esc = Math.Max(esc, v.Scale);
                                var ip = decimal.Truncate(Math.Abs(v));
                                inteiros = Math.Max(inteiros, ip == 0 ? 1 : ip.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
                            }
                        c.Escala = (byte)Math.Min(esc, 28);
                        c.Precisao = (byte)Math.Min(38, Math.Max(inteiros + c.Escala, 18));
                        if (c.Precisao < c.Escala) c.Precisao = c.Escala;
                    }
                    break;
                case 1114: case 1184: case 1082: c.Tipo = TipoTds.DateTime; break;
                case 17:
                    c.Tipo = TipoTds.VarBinary;
                    c.Tamanho = cr.Linhas.Any(l => l[i] is byte[] b && b.Length > 8000) ? -1 : 8000;
                    break;
                case 2950: c.Tipo = TipoTds.Guid; break;
                default:
                    c.Tipo = TipoTds.NVarChar;
                    int decl = (oid == 1043 || oid == 1042) && typmod > 4 ? typmod - 4 : 4000;
                    c.Tamanho = decl > 4000 || cr.Linhas.Any(l => l[i] != null && Texto(l[i]).Length > decl) ? -1 : decl;
                    for (int k = 0; k < cr.Linhas.Count; k++) if (cr.Linhas[k][i] != null && cr.Linhas[k][i] is not string) cr.Linhas[k][i] = Texto(cr.Linhas[k][i]);
                    break;
            }
            cr.Colunas.Add(c);
        }
    }

    static string Texto(object o) => o is string s ? s : Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);

    // ---------------- escrita TDS ----------------
    public void EscreverMetadados(Resposta r)
    {
        r.Byte(0x81); r.UShort(Colunas.Count);
        foreach (var c in Colunas)
        {
            r.UInt(0); r.UShort(0x0001 | 0x0008);   // UserType; flags: anulável, atualização desconhecida
            switch (c.Tipo)
            {
                case TipoTds.Bit: r.Byte(0x68); r.Byte(1); break;
                case TipoTds.TinyInt: r.Byte(0x26); r.Byte(1); break;
                case TipoTds.SmallInt: r.Byte(0x26); r.Byte(2); break;
                case TipoTds.Int: r.Byte(0x26); r.Byte(4); break;
                case TipoTds.BigInt: r.Byte(0x26); r.Byte(8); break;
                case TipoTds.Real: r.Byte(0x6D); r.Byte(4); break;
                case TipoTds.Float: r.Byte(0x6D); r.Byte(8); break;
                case TipoTds.Decimal: r.Byte(0x6A); r.Byte(17); r.Byte(c.Precisao); r.Byte(c.Escala); break;
                case TipoTds.DateTime: r.Byte(0x6F); r.Byte(8); break;
                case TipoTds.Guid: r.Byte(0x24); r.Byte(16); break;
                case TipoTds.NVarChar: r.Byte(0xE7); r.UShort(c.Max ? 0xFFFF : c.Tamanho * 2); r.Bytes(Resposta.Collation); break;
                case TipoTds.VarBinary: r.Byte(0xA5); r.UShort(c.Max ? 0xFFFF : c.Tamanho); break;
            }
            r.BVarchar(c.Nome);
        }
    }

    public void EscreverLinhas(Resposta r)
    {
        foreach (var l in Linhas)
        {
            r.Byte(0xD1);
            for (int i = 0; i < Colunas.Count; i++) EscreverValor(r, Colunas[i], l[i]);
        }
    }

    static readonly DateTime Base1900 = new(1900, 1, 1);

    public static void EscreverValor(Resposta r, ColunaTds c, object v)
    {
        switch (c.Tipo)
        {
            case TipoTds.NVarChar:
            case TipoTds.VarBinary:
                byte[] b = v == null ? null : c.Tipo == TipoTds.NVarChar ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                if (c.Max)
                {
                    if (b == null) { r.Long(-1); return; }
                    r.Long(b.Length);
                    if (b.Length > 0) { r.Int(b.Length); r.Bytes(b); }
                    r.Int(0);
                }
                else if (b == null) r.UShort(0xFFFF);
                else { r.UShort(b.Length); r.Bytes(b); }
                return;
        }
        if (v == null) { r.Byte(0); return; }
        switch (c.Tipo)
        {
            case TipoTds.Bit: r.Byte(1); r.Byte(v is bool bo ? (byte)(bo ? 1 : 0) : (byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); break;
            case TipoTds.TinyInt: r.Byte(1); r.Byte((byte)Convert.ToInt32(v)); break;
            case TipoTds.SmallInt: r.Byte(2); r.UShort(Convert.ToInt16(v)); break;
            case TipoTds.Int: r.Byte(4); r.Int(Convert.ToInt32(v)); break;
            case TipoTds.BigInt: r.Byte(8); r.Long(Convert.ToInt64(v)); break;
            case TipoTds.Real: r.Byte(4); r.Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); break;
            case TipoTds.Float: r.Byte(8); r.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case TipoTds.Guid: r.Byte(16); r.Bytes(((Guid)v).ToByteArray()); break;
            case TipoTds.DateTime:
                var dt = v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                long ticks300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                int dias = (int)(dt.Date - Base1900).TotalDays;
                if (ticks300 >= 300L * 86400) { dias++; ticks300 = 0; }
                r.Byte(8); r.Int(dias); r.UInt((uint)ticks300);
                break;
            case TipoTds.Decimal:
                var dec = Math.Round(Convert.ToDecimal(v), Math.Min((int)c.Escala, 28), MidpointRounding.AwayFromZero);
                var bits = decimal.GetBits(dec);
                var mag = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                int esc = (bits[3] >> 16) & 0xFF;
                if (esc < c.Escala) mag *= BigInteger.Pow(10, c.Escala - esc);
                else if (esc > c.Escala) mag /= BigInteger.Pow(10, esc - c.Escala);
                var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                r.Byte(17); r.Byte(dec < 0 ? (byte)0 : (byte)1);
                var dezesseis = new byte[16]; Array.Copy(mb, dezesseis, Math.Min(16, mb.Length));
                r.Bytes(dezesseis);
                break;
        }
    }
}
