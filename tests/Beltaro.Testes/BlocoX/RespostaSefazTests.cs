using System;
using System.IO;
using System.IO.Compression;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX;
using Xunit;

namespace Beltaro.Testes.BlocoX
{
    public class RespostaSefazTests
    {
        private static IBlocoX Arquivo(string tipo) =>
            tipo == "RZ" ? (IBlocoX)new ReducaoZ("", DateTime.Today) : new Estoque("", DateTime.Today);

        private static string Resposta(int codigo, string recibo, string mensagem = "") =>
            "<Resposta><Recibo>" + recibo + "</Recibo><SituacaoProcessamentoCodigo>" + codigo +
            "</SituacaoProcessamentoCodigo><SituacaoProcessamentoDescricao>Descrição " + codigo +
            "</SituacaoProcessamentoDescricao><Mensagem>" + mensagem + "</Mensagem></Resposta>";

        [Theory]
        [InlineData("RZ", 0, StatusRetornoBlocoX.Aguardando)]
        [InlineData("EM", 0, StatusRetornoBlocoX.Aguardando)]
        [InlineData("RZ", 1, StatusRetornoBlocoX.Sucesso)]
        [InlineData("EM", 1, StatusRetornoBlocoX.Sucesso)]
        public void RespostaComReciboGuardaReciboEXmlDoRecibo(string tipo, int codigo, StatusRetornoBlocoX status)
        {
            var arquivo = Arquivo(tipo);
            var resposta = Resposta(codigo, "aabbccdd-eeff-0011-2233-445566778899");
            arquivo.ConvertResponseToProperty(resposta);
            Assert.Equal(status, arquivo.Status);
            Assert.Equal("aabbccdd-eeff-0011-2233-445566778899", arquivo.Recibo);
            Assert.Equal(resposta, arquivo.XmlRecibo);
            Assert.Equal("Descrição " + codigo, arquivo.SituacaoProcessamentoDescricao);
        }

        [Theory]
        [InlineData("RZ")]
        [InlineData("EM")]
        public void RespostaDeErroTrazCodigoDaMensagemESemRecibo(string tipo)
        {
            var arquivo = Arquivo(tipo);
            arquivo.ConvertResponseToProperty(Resposta(2, "aabbccdd-eeff-0011-2233-445566778899", "Erro 1009: Arquivo já recebido."));
            Assert.Equal(StatusRetornoBlocoX.Erro, arquivo.Status);
            Assert.Equal("1009", arquivo.CodMensagem);
            Assert.Equal("Erro 1009: Arquivo já recebido.", arquivo.Mensagem);
            Assert.Equal("", arquivo.Recibo);

            arquivo.ConvertResponseToProperty("<Resposta><SituacaoProcessamentoCodigo>0</SituacaoProcessamentoCodigo></Resposta>");
            Assert.Equal(StatusRetornoBlocoX.Aguardando, arquivo.Status);
            Assert.Equal("", arquivo.Recibo);
            Assert.Equal("", arquivo.CodMensagem);
        }

        [Theory]
        [InlineData("RZ")]
        [InlineData("EM")]
        public void RespostaQueNaoEhXml(string tipo)
        {
            var arquivo = Arquivo(tipo);
            var erro = Assert.Throws<Exception>(() => arquivo.ConvertResponseToProperty("Serviço indisponível"));
            Assert.StartsWith("Falha ao interpretar resposta da SEFAZ. Resposta=[Serviço indisponível]", erro.Message);
            Assert.Equal(StatusRetornoBlocoX.ErroAplicacao, arquivo.Status);

            arquivo.ConvertResponseToProperty("XML inválido", true);
            Assert.Equal(StatusRetornoBlocoX.Erro, arquivo.Status);
            arquivo.ConvertResponseToProperty("Validado com sucesso", true);
            Assert.Equal(StatusRetornoBlocoX.Sucesso, arquivo.Status);
            Assert.Equal("Validado com sucesso", arquivo.Mensagem);
        }

        [Theory]
        [InlineData("RZ")]
        [InlineData("EM")]
        public void ZiparXmlCompactaOArquivoGravadoNoDisco(string tipo)
        {
            var arquivo = Arquivo(tipo);
            var xml = "<BLocoX_" + tipo + "><Mensagem>" + Guid.NewGuid() + "</Mensagem></BLocoX_" + tipo + ">";
            arquivo.GravarArquivoNoDisco(xml);
            using (var zip = new ZipArchive(new MemoryStream(arquivo.ZiparXml())))
            {
                var entrada = Assert.Single(zip.Entries);
                using (var leitor = new StreamReader(entrada.Open()))
                    Assert.Equal(xml, leitor.ReadToEnd());
            }
        }
    }
}
