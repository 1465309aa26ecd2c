using System;
using System.IO;
using Beltaro.BlocoX;
using Beltaro.BlocoX.Transmissao.PriviNia;
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Beltaro.BlocoX.Transmissao.PriviNia.Repository;
using Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX;
using Beltaro.Testes.Infra;
using Xunit;

namespace Beltaro.Testes.BlocoX
{
    public class TransmissaoTests : IDisposable
    {
        private readonly LojaBlocoX loja = new LojaBlocoX();

        public void Dispose() => loja.Dispose();

        /// <summary>Gera o XML pela procedure do banco (controle na SITUACAO 2) e devolve o arquivo do tipo pedido.</summary>
        private IBlocoX Gerar(string tipo, int crz = 5)
        {
            var data = tipo == "RZ" ? (crz == 5 ? loja.DataRz1 : loja.DataRz2) : loja.FimPrimeiroMes;
            Servicos.Executar(loja.Cs, tipo == "RZ"
                ? "EXEC DBO.LX_BLOCOX_GERA_XML_REDUCAOZ 1, " + crz + ", '" + data.ToString("yyyyMMdd") + "', '" + LojaBlocoX.Equipamento + "', '000001', '001', '123456'"
                : "EXEC DBO.LX_BLOCOX_GERA_XML_ESTOQUE '000001', '" + data.ToString("yyyyMMdd") + "', '123456', 1, 0");
            var xml = (string)loja.Valor("SELECT X.XML_ARQUIVO FROM LJ_BLOCOX_XML X JOIN LJ_BLOCOX_CONTROLE_GERA_XML C ON C.ID_BLOCOX = X.ID_BLOCOX AND C.CODIGO_FILIAL = X.CODIGO_FILIAL " +
                "WHERE C.TIPO_ARQUIVO = '" + tipo + "' AND C.DATA_MES = '" + data.ToString("yyyyMMdd") + "'");
            return tipo == "RZ" ? (IBlocoX)new ReducaoZ(xml, data) : new Estoque(xml, data);
        }

        private ServicoBlocoX Servico(IBlocoX arquivo, ParametrosServicoBlocoXdto parametros = null) =>
            new ServicoBlocoX(new ParametrosConfigBlocoX { BlocoX = arquivo, CodigoFilial = "000001" },
                parametros ?? ParametrosBlocoXRepository.BuscarParametrosBlocoX("000001", loja.Cs)) { Certificado = loja.Certificado };

        [Fact]
        public void BuscarParametrosBlocoXLeUrlsCnpjECertificadoDaLoja()
        {
            var parametros = ParametrosBlocoXRepository.BuscarParametrosBlocoX("000001", loja.Cs);
            Assert.Equal("http://127.0.0.1:" + LojaBlocoX.PortaSef + "/wsDfeSiv/Recepcao.asmx", parametros.UrlEnvio);
            Assert.Equal(parametros.UrlEnvio, parametros.UrlConsulta);
            Assert.Equal("12345678000195", parametros.Cnpj);
            Assert.Equal(loja.Certificado.Subject, parametros.CertSubject);
            Assert.Equal("SC", parametros.UF);
            Assert.Equal(180, parametros.ETempoRespostaConsulta);
            Assert.Null(ParametrosBlocoXRepository.BuscarParametrosBlocoX("999999", loja.Cs).UrlEnvio);
        }

        [Theory]
        [InlineData("RZ")]
        [InlineData("EM")]
        public void TransmitirEConsultarAteOProcessamento(string tipo)
        {
            var arquivo = Gerar(tipo);
            var servico = Servico(arquivo);
            servico.TransmitirArquivo();
            Assert.Equal(StatusRetornoBlocoX.Aguardando, arquivo.Status);
            Assert.Equal(36, arquivo.Recibo.Length);
            var recibo = arquivo.Recibo;

            servico.ConsultarArquivo(recibo);
            Assert.Equal(StatusRetornoBlocoX.Aguardando, arquivo.Status);
            servico.ConsultarArquivo(recibo);
            Assert.Equal(StatusRetornoBlocoX.Sucesso, arquivo.Status);
            Assert.Equal(recibo, arquivo.Recibo);
            Assert.Contains(recibo, arquivo.XmlRecibo);

            servico.TransmitirArquivo(); // o mesmo arquivo de novo: 1009 com o primeiro recibo
            Assert.Equal("1009", arquivo.CodMensagem);
            Assert.Equal(recibo, Main.RetonarRecibo(arquivo.Mensagem));
        }

        [Fact]
        public void ReciboOuEnderecoVazioDaoSuaExcecao()
        {
            var arquivo = Gerar("RZ");
            Assert.Equal("Recibo", Assert.Throws<Beltaro.BlocoX.Transmissao.PriviNia.Excecoes.NullParameterBlocoXException>(() => Servico(arquivo).ConsultarArquivo("")).ParamName);
            var erro = Assert.Throws<ArgumentException>(() => Servico(arquivo, new ParametrosServicoBlocoXdto()).TransmitirArquivo());
            Assert.Contains("UrlEnvio", erro.Message);
            Assert.Throws<Beltaro.BlocoX.Transmissao.PriviNia.Excecoes.ValidateException>(() => Servico(arquivo, new ParametrosServicoBlocoXdto()).ValidarArquivo());
            arquivo.Mensagem = "x";
            Servico(arquivo).ValidarArquivo(); // homologação: valida localmente
            Assert.Equal("", arquivo.Mensagem);

            var soEnvio = ParametrosBlocoXRepository.BuscarParametrosBlocoX("000001", loja.Cs);
            Servico(arquivo, new ParametrosServicoBlocoXdto { UrlEnvio = soEnvio.UrlEnvio, Cnpj = soEnvio.Cnpj }).TransmitirArquivo(); // sem URL de consulta
            Assert.Equal(36, arquivo.Recibo.Length);
        }

        [Fact]
        public void OTemporizadorConsultaOsTransmitidosAteOAceiteOuARecusa()
        {
            var aceito = Gerar("RZ", 5);
            Servico(aceito).TransmitirArquivo();
            var recusado = Gerar("RZ", 6);
            recusado.Certificado = loja.Certificado;
            recusado.XmlEnvio = recusado.AssinarXml().Replace("<CRZ>6</CRZ>", "<CRZ>7</CRZ>"); // alterado depois de assinado
            Servico(recusado).TransmitirArquivo();
            foreach (var arquivo in new[] { aceito, recusado })
                Servicos.Executar(loja.Cs, "UPDATE LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 4, RECIBO = '" + arquivo.Recibo + "' WHERE DATA_MES = '" + arquivo.DataReferencia.ToString("yyyyMMdd") + "'");

            var main = new Main { IntervaloSegundos = 1, IntervaloConsulta = 0 };
            try
            {
                loja.Iniciar(main, DateTime.Today);
                Assert.True(loja.Aguardar("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE ID_BLOCOX = 1", 6));
                Assert.True(loja.Aguardar("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE ID_BLOCOX = 2", 5));
            }
            finally
            {
                main.EncerrarBlocoX();
            }

            Assert.Contains(aceito.Recibo, (string)loja.Valor("SELECT XML_RECIBO FROM LJ_BLOCOX_XML WHERE ID_BLOCOX = 1"));
            var nome = "RZ" + LojaBlocoX.Equipamento + loja.DataRz1.ToString("yyyyMMdd") + "0005.xml";
            Assert.Contains(aceito.Recibo, File.ReadAllText(loja.Pasta + @"\BLOCOX\RECIBO\R_" + nome));
            Assert.Contains("Erro 1004", (string)loja.Valor("SELECT MSG_RET_SEFAZ FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE ID_BLOCOX = 2"));
            // aguardando (2) e aceito (3) no primeiro; erro (4) no segundo
            Assert.Equal("2,3", loja.Valor("SELECT STRING_AGG(CONVERT(VARCHAR, COD_OCORRENCIA), ',') FROM (SELECT DISTINCT COD_OCORRENCIA FROM LJ_BLOCOX_LOG_ENVIO_RETORNO WHERE ID_BLOCOX = 1) L"));
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM LJ_BLOCOX_LOG_ENVIO_RETORNO WHERE ID_BLOCOX = 2 AND COD_OCORRENCIA = 4"));
            LojaBlocoX.Mensagens(main);
        }
    }
}
