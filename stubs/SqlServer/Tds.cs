// Stand-in do SQL Server (substitui um host que não pode ser instalado aqui): transporte TDS.
// Pacotes TDS ([MS-TDS] 2.2.3), multiplexação MARS por SMP ([MC-SMP]) e o escritor de tokens de resposta.
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Uma mensagem TDS completa recebida num canal (lote, RPC, login, atenção...).</summary>
record Mensagem(byte Tipo, byte Status, byte[] Dados);

/// <summary>Uma conexão TCP de um cliente: lê pacotes TDS ou SMP e os entrega aos canais.</summary>
sealed class ConexaoTds
{
    readonly TcpClient tcp;
    readonly NetworkStream rede;
    readonly object travaEscrita = new();
    readonly Dictionary<ushort, Canal> canais = new();
    public int TamanhoPacote = 4096;
    public bool Mars;
    public readonly Sessao Sessao;
    public readonly int Spid;
    static int proximoSpid = 51;
    volatile bool fechada;

    public ConexaoTds(TcpClient tcp)
    {
        this.tcp = tcp;
        tcp.NoDelay = true;
        rede = tcp.GetStream();
        Spid = Interlocked.Increment(ref proximoSpid);
        Sessao = new Sessao(this);
    }

    public bool Fechada => fechada;

    public void Executar()
    {
        var principal = new Canal(this, 0, false);
        lock (canais) canais[0xFFFF] = principal;
        try
        {
            var cab = new byte[16];
            while (true)
            {
                if (!LerExato(cab, 0, 1)) break;
                if (cab[0] == 0x53 && Mars)
                {
                    if (!LerExato(cab, 1, 15)) break;
                    byte flags = cab[1];
                    ushort sid = BitConverter.ToUInt16(cab, 2);
                    int tam = (int)BitConverter.ToUInt32(cab, 4) - 16;
                    uint seq = BitConverter.ToUInt32(cab, 8), janela = BitConverter.ToUInt32(cab, 12);
                    var dados = new byte[Math.Max(tam, 0)];
                    if (tam > 0 && !LerExato(dados, 0, tam)) break;
                    Canal canal;
                    lock (canais)
                    {
                        if (!canais.TryGetValue(sid, out canal) && (flags & 0x01) != 0)
                            canais[sid] = canal = new Canal(this, sid, true);
                    }
                    if (canal == null) continue;
                    canal.AtualizarJanela(janela);
                    if ((flags & 0x08) != 0) { canal.RecebidoSmp(seq); canal.ReceberBytes(dados); }
                    if ((flags & 0x04) != 0) { lock (canais) canais.Remove(sid); canal.Encerrar(); }
                }
                else
                {
                    if (!LerExato(cab, 1, 7)) break;
                    int tam = (cab[2] << 8 | cab[3]) - 8;
                    var dados = new byte[Math.Max(tam, 0)];
                    if (tam > 0 && !LerExato(dados, 0, tam)) break;
                    principal.ReceberPacote(cab[0], cab[1], dados);
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException) { }
        catch (Exception ex) { Log.Escrever("conexão: " + ex); }
        finally
        {
            fechada = true;
            List<Canal> todos;
            lock (canais) { todos = canais.Values.ToList(); canais.Clear(); }
            foreach (var c in todos) c.Encerrar();
            try { tcp.Close(); } catch { }
            Sessao.Cancelar();
            Sessao.Fechar();
        }
    }

    bool LerExato(byte[] buf, int pos, int n)
    {
        while (n > 0)
        {
            int lidos = rede.Read(buf, pos, n);
            if (lidos <= 0) return false;
            pos += lidos; n -= lidos;
        }
        return true;
    }

    public void Escrever(byte[] buf, int tam)
    {
        lock (travaEscrita)
        {
            if (fechada) return;
            try { rede.Write(buf, 0, tam); } catch (Exception) { fechada = true; try { tcp.Close(); } catch { } }
        }
    }

    public void Fechar() { fechada = true; try { tcp.Close(); } catch { } }
}

/// <summary>Um fluxo TDS lógico: a conexão inteira (sem MARS) ou uma sessão SMP. Tem sua fila e seu trabalhador.</summary>
sealed class Canal
{
    readonly ConexaoTds con;
    readonly ushort sid;
    readonly bool smp;
    readonly BlockingCollection<Mensagem> fila = new();
    readonly MemoryStream mensagemAtual = new();
    byte tipoAtual, statusAtual; bool temMensagem;
    readonly MemoryStream bytesSmp = new();
    uint seqEnvio = 1, janelaCliente = 4, ultimoSeqRecebido;
    byte idPacote = 1;
    public int AtencoesPendentes;

    public Canal(ConexaoTds con, ushort sid, bool smp)
    {
        this.con = con; this.sid = sid; this.smp = smp;
        new Thread(Trabalhar) { IsBackground = true, Name = "canal" + sid }.Start();
    }

    // ---- recepção ----
    public void RecebidoSmp(uint seq)
    {
        lock (this) { if (seq > ultimoSeqRecebido) ultimoSeqRecebido = seq; }
        EnviarSmp(0x02, null, 0, 0);   // ACK: abre a janela de recepção
    }

    public void ReceberBytes(byte[] dados)
    {
        bytesSmp.Write(dados);
        var buf = bytesSmp.GetBuffer(); int total = (int)bytesSmp.Length, pos = 0;
        while (total - pos >= 8)
        {
            int tam = buf[pos + 2] << 8 | buf[pos + 3];
            if (tam < 8 || total - pos < tam) break;
            ReceberPacote(buf[pos], buf[pos + 1], buf.AsSpan(pos + 8, tam - 8).ToArray());
            pos += tam;
        }
        var resto = buf.AsSpan(pos, total - pos).ToArray();
        bytesSmp.SetLength(0); bytesSmp.Write(resto);
    }

    public void ReceberPacote(byte tipo, byte status, byte[] dados)
    {
        if (tipo == 0x06)
        {
            Interlocked.Increment(ref AtencoesPendentes);
            con.Sessao.Cancelar();
            fila.Add(new Mensagem(0x06, status, Array.Empty<byte>()));
            return;
        }
        if (!temMensagem) { tipoAtual = tipo; statusAtual = status; temMensagem = true; mensagemAtual.SetLength(0); }
        mensagemAtual.Write(dados);
        if ((status & 0x01) != 0)
        {
            temMensagem = false;
            fila.Add(new Mensagem(tipoAtual, statusAtual, mensagemAtual.ToArray()));
        }
    }

    public void Encerrar() { try { fila.CompleteAdding(); } catch { } lock (this) Monitor.PulseAll(this); }

    public void AtualizarJanela(uint janela)
    {
        lock (this) { if (janela != janelaCliente) { janelaCliente = janela; Monitor.PulseAll(this); } }
    }

    void Trabalhar()
    {
        try
        {
            foreach (var m in fila.GetConsumingEnumerable())
            {
                if (m.Tipo == 0x06)
                {
                    Interlocked.Decrement(ref AtencoesPendentes);
                    var r = new Resposta();
                    r.Done(0xFD, 0x0020, 0, 0);
                    Enviar(r);
                    continue;
                }
                if (AtencoesPendentes > 0) continue;   // o cliente já cancelou este pedido
                var resp = con.Sessao.Tratar(m, this);
                if (resp != null && AtencoesPendentes == 0) Enviar(resp);
            }
        }
        catch (Exception ex) { Log.Escrever("canal: " + ex); con.Fechar(); }
    }

    // ---- envio ----
    public void Enviar(Resposta r, byte tipo = 0x04)
    {
        var dados = r.ToArray();
        if (Log.Detalhado) Log.Debug("  -> " + Convert.ToHexString(dados.AsSpan(0, Math.Min(dados.Length, 200))));
        int max = con.TamanhoPacote - 8, pos = 0;
        do
        {
            int n = Math.Min(max, dados.Length - pos);
            var pac = new byte[n + 8];
            pac[0] = tipo; pac[1] = (byte)(pos + n >= dados.Length ? 1 : 0);
            pac[2] = (byte)((n + 8) >> 8); pac[3] = (byte)(n + 8);
            pac[4] = (byte)(con.Spid >> 8); pac[5] = (byte)con.Spid;
            pac[6] = idPacote++; pac[7] = 0;
            Buffer.BlockCopy(dados, pos, pac, 8, n);
            if (smp) EnviarSmp(0x08, pac, 0, pac.Length); else con.Escrever(pac, pac.Length);
            pos += n;
        } while (pos < dados.Length);
    }

    void EnviarSmp(byte flags, byte[] dados, int pos, int n)
    {
        var pac = new byte[16 + n];
        lock (this)
        {
            if (flags == 0x08)
            {
                while (seqEnvio >= janelaCliente && !con.Fechada && !fila.IsAddingCompleted) Monitor.Wait(this, 1000);
                if (con.Fechada || fila.IsAddingCompleted) return;
            }
            uint seq = flags == 0x08 ? seqEnvio++ : seqEnvio - 1;
            pac[0] = 0x53; pac[1] = flags;
            BitConverter.GetBytes(sid).CopyTo(pac, 2);
            BitConverter.GetBytes((uint)(16 + n)).CopyTo(pac, 4);
            BitConverter.GetBytes(seq).CopyTo(pac, 8);
            BitConverter.GetBytes(ultimoSeqRecebido + 64).CopyTo(pac, 12);
        }
        if (n > 0) Buffer.BlockCopy(dados, pos, pac, 16, n);
        con.Escrever(pac, pac.Length);
    }
}

/// <summary>Monta o fluxo de tokens de uma resposta TDS.</summary>
sealed class Resposta
{
    readonly MemoryStream ms = new();
    public byte[] ToArray() => ms.ToArray();
    public long Tamanho => ms.Length;
    public void Byte(byte b) => ms.WriteByte(b);
    public void Bytes(ReadOnlySpan<byte> b) => ms.Write(b);
    public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
    public void Int(int v) => Bytes(BitConverter.GetBytes(v));
    public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
    public void Long(long v) => Bytes(BitConverter.GetBytes(v));
    public void BVarchar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarchar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Collation padrão: SQL_Latin1_General_CP1_CI_AS (LCID 0x0409, página 1252).</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    /// <summary>Escreve um token de tamanho prefixado (2 bytes) montado por <paramref name="corpo"/>.</summary>
    public void Token(byte token, Action<Resposta> corpo)
    {
        var r = new Resposta(); corpo(r);
        Byte(token); UShort((int)r.Tamanho); Bytes(r.ToArray());
    }

    public void EnvChange(byte tipo, string novo, string velho) =>
        Token(0xE3, r => { r.Byte(tipo); r.BVarchar(novo); r.BVarchar(velho); });

    public void EnvChangeBinario(byte tipo, byte[] novo, byte[] velho) =>
        Token(0xE3, r => { r.Byte(tipo); r.Byte((byte)novo.Length); r.Bytes(novo); r.Byte((byte)velho.Length); r.Bytes(velho); });

    public void Done(byte token, int status, int curCmd, long linhas)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(linhas);
    }

    public void Erro(int numero, byte classe, string msg, string proc = "", bool info = false) =>
        Token(info ? (byte)0xAB : (byte)0xAA, r =>
        {
            r.Int(numero); r.Byte(1); r.Byte(classe); r.UsVarchar(msg);
            r.BVarchar("PGTDS"); r.BVarchar(proc); r.Int(1);
        });

    public void LoginAck() => Token(0xAD, r =>
    {
        r.Byte(1); r.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        r.BVarchar("Microsoft SQL Server"); r.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
    });

    public void ReturnStatus(int v) { Byte(0x79); Int(v); }
}

/// <summary>Leitura sequencial dos dados de uma mensagem do cliente.</summary>
sealed class Leitor
{
    readonly byte[] d; public int Pos;
    public Leitor(byte[] dados, int pos = 0) { d = dados; Pos = pos; }
    public bool Fim => Pos >= d.Length;
    public byte Byte() => d[Pos++];
    public ushort UShort() { var v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public int Int() { var v = BitConverter.ToInt32(d, Pos); Pos += 4; return v; }
    public uint UInt() { var v = BitConverter.ToUInt32(d, Pos); Pos += 4; return v; }
    public long Long() { var v = BitConverter.ToInt64(d, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = d.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(d, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarchar() => Ucs2(Byte());
    public string UsVarchar() => Ucs2(UShort());
    /// <summary>Pula o ALL_HEADERS (TDS 7.2+) e devolve a posição seguinte.</summary>
    public void PularAllHeaders() { int total = BitConverter.ToInt32(d, Pos); Pos += total; }
    /// <summary>Lê um valor PLP (partially length-prefixed); null quando PLP_NULL.</summary>
    public byte[] Plp()
    {
        ulong total = (ulong)Long();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true) { int n = Int(); if (n == 0) break; ms.Write(d, Pos, n); Pos += n; }
        return ms.ToArray();
    }
}

static class Log
{
    public static bool Detalhado = Environment.GetEnvironmentVariable("TDS_LOG") == "1";
    static readonly object trava = new();
    public static void Escrever(string s) { lock (trava) Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s); }
    public static void Debug(string s) { if (Detalhado) Escrever(s); }
}
