// Stand-in for the SEF/SC Bloco X reception web service (Recepcao.asmx): the reception rules.
// Enviar unzips and checks what it gets, issues a receipt and checks the file (XML-DSig signature,
// document kind); Consultar reports that outcome; Validar checks an XML at once. All in memory.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace SefBlocoX;

public sealed class Recepcao
{
    sealed class Arquivo(string recibo, Task<string?> verificacao)
    {
        public string Recibo { get; } = recibo;
        public Task<string?> Verificacao { get; } = verificacao; // null = ok, otherwise "Erro 1xxx: ..."
        public int Consultas;
    }

    readonly ConcurrentDictionary<string, Arquivo> _porRecibo = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, Arquivo> _porHash = new();
    readonly object _trava = new();

    static readonly Dictionary<string, string> Tipos = new(StringComparer.OrdinalIgnoreCase)
    {
        ["BLocoX_ReducaoZ"] = "Redução Z",
        ["BLocoX_Estoque"] = "Estoque Mensal",
    };

    public string Enviar(string base64)
    {
        byte[] zip;
        try { zip = Convert.FromBase64String(base64.Trim()); }
        catch (FormatException) { return Erro(1001, "O conteúdo de pXmlZipado não está em Base64."); }
        if (zip.Length == 0) return Erro(1001, "Arquivo compactado não informado.");

        XmlDocument doc;
        try
        {
            using var za = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            var entradas = za.Entries.Where(e => !e.FullName.EndsWith('/')).ToList();
            if (entradas.Count != 1)
                return Erro(1001, $"O arquivo compactado deve conter um único XML (contém {entradas.Count}).");
            using var conteudo = new MemoryStream();
            using (var s = entradas[0].Open()) s.CopyTo(conteudo);
            conteudo.Position = 0;
            doc = CarregarXml(conteudo);
        }
        catch (InvalidDataException) { return Erro(1001, "O conteúdo recebido não é um arquivo ZIP válido."); }
        catch (XmlException e) { return Erro(1002, "XML mal formado. " + e.Message); }

        if (!doc.GetElementsByTagName("*").OfType<XmlElement>().Any(e => e.LocalName == "Signature"))
            return Erro(1003, "Assinatura digital não encontrada no XML.");

        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(doc.OuterXml)));
        Arquivo arquivo;
        lock (_trava)
        {
            if (_porHash.TryGetValue(hash, out var anterior))
                // No '-' before the receipt: the client (RetonarRecibo) takes the GUID from the first '-'.
                return Erro(1009, "Arquivo já recebido anteriormente. Recibo: " + anterior.Recibo);
            arquivo = new Arquivo(NovoRecibo(), Task.Run(() => Checar(doc, true, out _)));
            _porHash[hash] = arquivo;
            _porRecibo[arquivo.Recibo] = arquivo;
        }
        return Resposta(0, "Aguardando processamento", arquivo.Recibo, null);
    }

    public string Consultar(string recibo)
    {
        if (!_porRecibo.TryGetValue(recibo.Trim(), out var arquivo))
            return Erro(1010, "Recibo não encontrado.", "Recibo não encontrado");
        if (Interlocked.Increment(ref arquivo.Consultas) == 1)
            return Resposta(0, "Aguardando processamento", arquivo.Recibo, null);
        var erro = arquivo.Verificacao.GetAwaiter().GetResult();
        return erro == null
            ? Resposta(1, "Processado com sucesso", arquivo.Recibo, null)
            : Resposta(2, "Processado com erro", arquivo.Recibo, erro);
    }

    // pValidarPafEcfEEcf (PAF-ECF/ECF registration at SEF) can't be checked here and is not.
    public string Validar(bool validarPafEcfEEcf, bool validarAssinatura, string xml)
    {
        string? erro;
        string tipo = "";
        try
        {
            if (string.IsNullOrWhiteSpace(xml)) erro = Texto(1002, "XML não informado.");
            else erro = Checar(CarregarXml(new MemoryStream(Encoding.UTF8.GetBytes(xml))), validarAssinatura, out tipo);
        }
        catch (XmlException e) { erro = Texto(1002, "XML mal formado. " + e.Message); }
        return erro == null
            ? Resposta(1, "Sucesso", null, $"Sucesso: arquivo de {tipo} válido.")
            : Resposta(2, "Inválido", null, erro.Insert(erro.IndexOf(':') + 2, "Inválido. "));
    }

    // null when the document passes, otherwise the "Erro 1xxx: ..." text.
    static string? Checar(XmlDocument doc, bool assinatura, out string tipo)
    {
        tipo = "";
        if (assinatura && VerificarAssinatura(doc) is string erroAssinatura) return erroAssinatura;
        var raiz = doc.DocumentElement!.LocalName;
        if (!Tipos.TryGetValue(raiz, out tipo!))
            return Texto(1006, $"Tipo de documento desconhecido ({raiz}); esperado BLocoX_ReducaoZ ou BLocoX_Estoque.");
        return null;
    }

    static string? VerificarAssinatura(XmlDocument doc)
    {
        var assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
        if (assinaturas.Count == 0) return Texto(1003, "Assinatura digital não encontrada no XML.");
        if (assinaturas.Count > 1) return Texto(1004, "O XML contém mais de uma assinatura digital.");
        var elemento = (XmlElement)assinaturas[0]!;
        if (elemento.ParentNode != doc.DocumentElement)
            return Texto(1004, "A assinatura digital deve estar envelopada no elemento raiz.");
        try
        {
            var signed = new SignedXml(doc);
            signed.LoadXml(elemento);
            var id = doc.DocumentElement!.GetAttribute("Id");
            foreach (Reference r in signed.SignedInfo!.References)
            {
                if (r.Uri != "" && (id == "" || r.Uri != "#" + id))
                    return Texto(1004, "A assinatura digital não se refere ao documento inteiro.");
                if (!Enumerable.Range(0, r.TransformChain.Count).Any(i => r.TransformChain[i] is XmlDsigEnvelopedSignatureTransform))
                    return Texto(1004, "A assinatura digital não é envelopada (enveloped signature).");
            }
            if (signed.SignedInfo.References.Count == 0)
                return Texto(1004, "A assinatura digital não tem referência ao documento.");
            var certificado = signed.KeyInfo.OfType<KeyInfoX509Data>()
                .SelectMany(d => d.Certificates?.OfType<X509Certificate2>() ?? []).FirstOrDefault();
            if (certificado == null)
                return Texto(1005, "Certificado digital (X509Certificate) não encontrado em KeyInfo.");
            if (DateTime.Now < certificado.NotBefore || DateTime.Now > certificado.NotAfter)
                return Texto(1005, "Certificado digital fora do prazo de validade.");
            if (!signed.CheckSignature(certificado, true))
                return Texto(1004, "Assinatura digital inválida: o conteúdo do XML não confere com a assinatura.");
            return null;
        }
        catch (CryptographicException e) { return Texto(1004, "Assinatura digital inválida. " + e.Message); }
    }

    public static XmlDocument CarregarXml(Stream conteudo)
    {
        var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
        using var leitor = XmlReader.Create(conteudo, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
        doc.Load(leitor);
        return doc;
    }

    // A GUID; never with "1009" or "3001" in it, which the client looks for in the Mensagem text.
    static string NovoRecibo()
    {
        string r;
        do r = Guid.NewGuid().ToString(); while (r.Contains("1009") || r.Contains("3001"));
        return r;
    }

    static string Texto(int codigo, string texto) => $"Erro {codigo}: {texto}";

    static string Erro(int codigo, string texto, string descricao = "Arquivo rejeitado") =>
        Resposta(2, descricao, null, Texto(codigo, texto));

    // The answer the client reads in ConvertResponseToProperty.
    static string Resposta(int codigo, string descricao, string? recibo, string? mensagem)
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            w.WriteStartElement("Resposta");
            w.WriteAttributeString("Versao", "1.0");
            if (recibo != null) w.WriteElementString("Recibo", recibo);
            w.WriteElementString("SituacaoProcessamentoCodigo", codigo.ToString());
            w.WriteElementString("SituacaoProcessamentoDescricao", descricao);
            if (mensagem != null) w.WriteElementString("Mensagem", mensagem);
            w.WriteEndElement();
        }
        return sb.ToString();
    }
}
