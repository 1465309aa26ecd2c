// Stand-in for the SEF/SC Bloco X reception web service (Recepcao.asmx: Enviar, Consultar, Validar),
// used because the real service can't be reached here. SOAP 1.1 over HTTP on 127.0.0.1, any path.
// Usage: dotnet run --project stubs/SefBlocoX -- [porta]   (default 18080)
using System.Text;
using System.Xml;
using SefBlocoX;

int porta = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 18080;

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{porta}");
var app = builder.Build();
var recepcao = new Recepcao();

app.Run(async ctx =>
{
    if (!HttpMethods.IsPost(ctx.Request.Method))
    {
        await Responder(ctx, 200, "text/plain; charset=utf-8",
            "Stand-in do web service Bloco X da SEF/SC (Recepcao.asmx): envie SOAP 1.1 por POST (Enviar, Consultar, Validar).\n");
        return;
    }
    var corpo = new MemoryStream();
    await ctx.Request.Body.CopyToAsync(corpo);
    corpo.Position = 0;
    var (status, xml) = Soap.Processar(corpo, ctx.Request.Headers["SOAPAction"].ToString(), recepcao);
    await Responder(ctx, status, "text/xml; charset=utf-8", xml);
});

Console.WriteLine($"SefBlocoX (stand-in do Recepcao.asmx da SEF/SC) ouvindo em http://127.0.0.1:{porta}/");
app.Run();

static async Task Responder(HttpContext ctx, int status, string tipo, string texto)
{
    var bytes = new UTF8Encoding(false).GetBytes(texto);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = tipo;
    ctx.Response.ContentLength = bytes.Length;
    await ctx.Response.Body.WriteAsync(bytes);
}

static class Soap
{
    public const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
    public const string NsSef = "http://webservice.ecf.tributos.sef.sc.gov.br";

    public static (int, string) Processar(Stream corpo, string soapAction, Recepcao recepcao)
    {
        XmlElement? op;
        try
        {
            var doc = Recepcao.CarregarXml(corpo);
            var body = doc.DocumentElement is { LocalName: "Envelope" } env
                ? env.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body") : null;
            if (body == null) return (500, Falha("soap:Client", "Envelope SOAP 1.1 sem Body."));
            op = body.ChildNodes.OfType<XmlElement>().FirstOrDefault();
        }
        catch (XmlException e) { return (500, Falha("soap:Client", "Requisição SOAP mal formada: " + e.Message)); }
        if (op == null) return (500, Falha("soap:Client", "Body SOAP vazio."));

        string Param(string nome) => op.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == nome)?.InnerText ?? "";
        bool Bool(string nome) { try { return XmlConvert.ToBoolean(Param(nome).Trim()); } catch (FormatException) { return false; } }

        string resultado;
        switch (op.LocalName)
        {
            case "Enviar": resultado = recepcao.Enviar(Param("pXmlZipado")); break;
            case "Consultar": resultado = recepcao.Consultar(Param("pRecibo")); break;
            case "Validar": resultado = recepcao.Validar(Bool("pValidarPafEcfEEcf"), Bool("pValidarAssinaturaDigital"), Param("pXml")); break;
            default: return (500, Falha("soap:Client", $"Operação desconhecida: {op.LocalName} (SOAPAction {soapAction})."));
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {op.LocalName}: {resultado}");

        // Mono's WCF client sends the operation element unqualified with qualified parts, and only reads
        // an answer of the same shape; a client that qualifies the operation element (ASMX style) gets
        // <XResponse xmlns=ns><XResult>. The answer mirrors the request.
        bool qualificado = op.NamespaceURI == NsSef;
        return (200, Envelope(w =>
        {
            if (qualificado) w.WriteStartElement(op.LocalName + "Response", NsSef);
            else w.WriteStartElement(op.LocalName + "Response", "");
            w.WriteElementString(op.LocalName + "Result", NsSef, resultado);
            w.WriteEndElement();
        }));
    }

    static string Falha(string codigo, string texto) => Envelope(w =>
    {
        w.WriteStartElement("soap", "Fault", NsSoap);
        w.WriteElementString("faultcode", codigo);
        w.WriteElementString("faultstring", texto);
        w.WriteEndElement();
    });

    static string Envelope(Action<XmlWriter> corpo)
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(new StringWriterUtf8(sb), new XmlWriterSettings { Encoding = Encoding.UTF8 }))
        {
            w.WriteStartElement("soap", "Envelope", NsSoap);
            w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            w.WriteStartElement("soap", "Body", NsSoap);
            corpo(w);
            w.WriteEndElement();
            w.WriteEndElement();
        }
        return sb.ToString();
    }

    sealed class StringWriterUtf8(StringBuilder sb) : StringWriter(sb)
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
