// Stand-in dos serviços externos de nota usados por Beltaro.Processar.Notas:
// - porta N (padrão 18090): serviço de consulta de NF-e (ServicoConsulta.asmx, ConsultaCompleta, SOAP 1.1);
// - porta N+1 (ou o 2º argumento; padrão 18091): serviço de NFC-e que a Beltaro.NFCe.FoxPro chama (JSON: CONSULTA, CANCELAMENTO, INUTILIZACAO).
// As respostas saem da chave de acesso pedida: dígito verificador (módulo 11) válido = autorizada, inválido = rejeitada;
// o serviço de NFC-e guarda os cancelamentos e inutilizações que recebe (recusa inutilizar um número autorizado).
// Uso: dotnet ServicosNota.dll [portaNFe] [portaNFCe]
using System.Collections.Concurrent;
using System.Net;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

var portaNfe = args.Length > 0 ? int.Parse(args[0]) : 18090;
var portaNfce = args.Length > 1 ? int.Parse(args[1]) : portaNfe + 1;
var estados = new ConcurrentDictionary<string, Estado>();

var ouvinte = new HttpListener();
ouvinte.Prefixes.Add($"http://127.0.0.1:{portaNfe}/");
ouvinte.Prefixes.Add($"http://127.0.0.1:{portaNfce}/");
ouvinte.Start();
Console.WriteLine($"ServicosNota: NF-e em 127.0.0.1:{portaNfe}, NFC-e em 127.0.0.1:{portaNfce}");

while (true)
{
    var ctx = await ouvinte.GetContextAsync();
    _ = Task.Run(() =>
    {
        try
        {
            var corpo = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var (status, tipo, resposta) = ctx.Request.LocalEndPoint.Port == portaNfe ? ConsultaNfe(corpo) : PedidoNfce(corpo);
            Responder(ctx, status, tipo, resposta);
        }
        catch (Exception ex)
        {
            Responder(ctx, 400, "text/plain; charset=utf-8", ex.Message);
        }
    });
}

static void Responder(HttpListenerContext ctx, int status, string tipo, string texto)
{
    var bytes = Encoding.UTF8.GetBytes(texto);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = tipo;
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}

// Chave de 44 dígitos cujo último é o dígito verificador (módulo 11, pesos 2..9 da direita para a esquerda).
static bool ChaveLegivel(string chave) => chave != null && chave.Length == 44 && chave.All(char.IsAsciiDigit);

static bool DigitoValido(string chave)
{
    int soma = 0, peso = 2;
    for (var i = 42; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
        soma += (chave[i] - '0') * peso;
    var resto = soma % 11;
    return chave[43] - '0' == (resto < 2 ? 0 : 11 - resto);
}

// Protocolo de 15 dígitos: ambiente, UF e ano da chave, tipo do evento (0 autorização, 1 cancelamento, 2 inutilização) e o fim da chave.
static string Protocolo(string chave, int evento) => "1" + chave.Substring(0, 4) + evento + chave.Substring(35, 9);

static string Agora() => DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

static (int, string, string) ConsultaNfe(string envelope)
{
    XNamespace nfe = "http://www.nfe-servico.example/nfe";
    var pedido = XDocument.Parse(envelope).Descendants(nfe + "ConsultaCompleta").FirstOrDefault();
    if (pedido == null)
        return (500, "text/xml; charset=utf-8", Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Operação não suportada</faultstring></soap:Fault>"));
    var cabecalho = XDocument.Parse((string)pedido.Element(nfe + "xmlHeader"));
    var chave = cabecalho.Descendants().FirstOrDefault(e => e.Name.LocalName == "ChaveNFe")?.Value;

    string retorno;
    if (!ChaveLegivel(chave))
        retorno = "<retConsSitNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><tpAmb>1</tpAmb><cStat>215</cStat>" +
                  "<xMotivo>Rejeicao: Falha no schema XML - chave de acesso invalida</xMotivo></retConsSitNFe>";
    else if (DigitoValido(chave))
        retorno = "<retConsSitNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><tpAmb>1</tpAmb><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo>" +
                  $"<chNFe>{chave}</chNFe><nfeProc versao=\"4.00\"><protNFe versao=\"4.00\">{InfProt(chave, Protocolo(chave, 0), "100", "Autorizado o uso da NF-e")}</protNFe></nfeProc></retConsSitNFe>";
    else
        retorno = "<retConsSitNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><tpAmb>1</tpAmb><cStat>236</cStat><xMotivo>Rejeicao: Chave de Acesso com digito verificador invalido</xMotivo>" +
                  $"<protNFe versao=\"4.00\">{InfProt(chave, "", "236", "Rejeicao: Chave de Acesso com digito verificador invalido")}</protNFe></retConsSitNFe>";

    return (200, "text/xml; charset=utf-8", Envelope("<ConsultaCompletaResponse xmlns=\"http://www.nfe-servico.example/nfe\"><ConsultaCompletaResult>" +
        SecurityElement.Escape(retorno) + "</ConsultaCompletaResult></ConsultaCompletaResponse>"));
}

static string InfProt(string chave, string nProt, string cStat, string xMotivo) =>
    $"<infProt><tpAmb>1</tpAmb><chNFe>{chave}</chNFe><dhRecbto>{Agora()}</dhRecbto><nProt>{nProt}</nProt><cStat>{cStat}</cStat><xMotivo>{xMotivo}</xMotivo></infProt>";

static string Envelope(string corpo) =>
    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>" + corpo + "</soap:Body></soap:Envelope>";

(int, string, string) PedidoNfce(string json)
{
    var pedido = JsonDocument.Parse(json).RootElement;
    var operacao = pedido.GetProperty("operacao").GetString();
    var chave = pedido.TryGetProperty("chNFe", out var c) && c.ValueKind == JsonValueKind.String ? c.GetString() : null;
    Retorno r;
    if (!ChaveLegivel(chave))
        r = new Retorno("217", "Rejeicao: NFC-e nao consta na base de dados da SEFAZ", "R", operacao == "CONSULTA" ? "" : "R", chave, "");
    else
    {
        var estado = estados.GetOrAdd(chave, _ => new Estado());
        var autorizacao = DigitoValido(chave) ? "A" : "R";
        lock (estado)
            r = operacao switch
            {
                "CONSULTA" => estado.Situacao switch
                {
                    "CANCELADA" => new Retorno("101", "Cancelamento de NF-e homologado", autorizacao, "A", chave, estado.Protocolo),
                    "INUTILIZADA" => new Retorno("102", "Inutilizacao de numero homologado", autorizacao, "A", chave, estado.Protocolo),
                    _ when autorizacao == "A" => new Retorno("100", "Autorizado o uso da NF-e", "A", estado.Recusada ? "R" : "", chave, Protocolo(chave, 0)),
                    _ => new Retorno("236", "Rejeicao: Chave de Acesso com digito verificador invalido", "R", estado.Recusada ? "R" : "", chave, "")
                },
                "CANCELAMENTO" or "INUTILIZACAO" => estado.Situacao switch
                {
                    "CANCELADA" => new Retorno("218", "Rejeicao: NF-e ja esta cancelada na base de dados da SEFAZ", autorizacao, "R", chave, ""),
                    "INUTILIZADA" => new Retorno("206", "Rejeicao: NF-e ja esta inutilizada na Base de dados da SEFAZ", autorizacao, "R", chave, ""),
                    _ when operacao == "CANCELAMENTO" && autorizacao == "R" => estado.Recusar(new Retorno("217", "Rejeicao: NF-e nao consta na base de dados da SEFAZ", "R", "R", chave, "")),
                    _ when operacao == "INUTILIZACAO" && autorizacao == "A" => estado.Recusar(new Retorno("241", "Rejeicao: Um numero da faixa ja foi utilizado", "A", "R", chave, "")),
                    _ when operacao == "CANCELAMENTO" => estado.Registrar("CANCELADA", new Retorno("135", "Evento registrado e vinculado a NF-e", "A", "A", chave, Protocolo(chave, 1))),
                    _ => estado.Registrar("INUTILIZADA", new Retorno("102", "Inutilizacao de numero homologado", autorizacao, "A", chave, Protocolo(chave, 2)))
                },
                _ => throw new InvalidOperationException("Operação desconhecida: " + operacao)
            };
    }
    return (200, "application/json; charset=utf-8", JsonSerializer.Serialize(r));
}

record Retorno(string cStat, string xMotivo, string Autorizacao, string CancInut, string chNFe, string nProt)
{
    public string dhRetorno { get; init; } = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
}

class Estado
{
    public string Situacao;
    public string Protocolo;
    public bool Recusada;

    public Retorno Registrar(string situacao, Retorno retorno)
    {
        Situacao = situacao;
        Protocolo = retorno.nProt;
        return retorno;
    }

    public Retorno Recusar(Retorno retorno)
    {
        Recusada = true;
        return retorno;
    }
}
