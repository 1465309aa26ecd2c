using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Beltaro.BlocoX;
using Beltaro.BlocoX.Models;
using Beltaro.BlocoX.Repositorio;
using Xunit;

namespace Beltaro.Testes.BlocoX
{
    public class BlocoXTests : IDisposable
    {
        private readonly LojaBlocoX loja = new LojaBlocoX();
        private readonly Main main = new Main();

        public void Dispose()
        {
            try { main.EncerrarBlocoX(); } catch (NullReferenceException) { }
            LojaBlocoX.Mensagens(main);
            loja.Dispose();
        }

        [Fact]
        public void IniciarCriaAsPendenciasAvisaEBloqueiaOPafPeloEstoque()
        {
            loja.Iniciar(main, loja.Inicio);
            var mensagens = LojaBlocoX.Mensagens(main);
            main.EncerrarBlocoX();

            Assert.True(Directory.Exists(loja.Pasta + @"\LOG\"));
            Assert.True(Directory.Exists(loja.Pasta + @"\BLOCOX\RECIBO\"));
            Assert.Equal(4, main.QtdeArquivosFilaProcessamento);             // 2 RZ + 2 EM
            Assert.Equal(4, loja.Valor("SELECT COUNT(*) FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE CODIGO_FILIAL = '000001'"));
            Assert.True(main.BloquearPAF);                                    // 2 EM pendentes: regra de bloqueio
            Assert.Contains(mensagens, m => m.StartsWith("HÁ 2 ARQUIVO(S) COM INFORMAÇÕES DA REDUÇÃO Z"));
            Assert.Contains(mensagens, m => m.StartsWith("HÁ 2 ARQUIVOS COM INFORMAÇÕES DO ESTOQUE MENSAL") && m.Contains("BLOQUEADO"));
            Assert.Equal(9, main.AcaoAtual);                                  // EncerrandoBlocoX
        }

        private void AguardarStandBy()
        {
            for (int i = 0; i < 300 && main.AcaoAtual != 2; i++) System.Threading.Thread.Sleep(100);
        }

        private void InserirCertificadoNoBanco(string cripto = "0A1B2C3D4E5F60718293A4B5C6D7E8F9", int mesesDeValidade = 12)
        {
            Beltaro.BlocoX.Repositorio.CertificadoDigitalRepositorio.InserirCadeiaDeCertificadoNoBancoDeDados(new Beltaro.BlocoX.Models.CertificadoDigitalModel
            {
                Codigo_filial = "000001", CertificadoCripto = cripto, Data_ini_validade = DateTime.Today.AddDays(-1), Data_fim_validade = DateTime.Today.AddMonths(mesesDeValidade)
            });
        }

        private string XmlDoArquivo(int id) =>
            (string)loja.Valor("SELECT XML_ARQUIVO FROM LJ_BLOCOX_XML WHERE CODIGO_FILIAL = '000001' AND ID_BLOCOX = " + id);

        private bool Assinado(string xml)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            return Beltaro.BlocoX.Transmissao.PriviNia.Resources.CertificadoDigital.VerifyXml(doc, loja.Certificado.GetRSAPublicKey());
        }

        [Fact]
        public void GerarUmArquivoGeraAssinaEGravaRzEEmComOCertificadoDoRepositorio()
        {
            main.UsaCertDb = false;
            main.CertSubject = loja.Certificado.Subject;
            loja.Iniciar(main, DateTime.Today);
            LojaBlocoX.Mensagens(main);

            var rz = main.GerarUmArquivo(1, loja.DataRz1, 5, 1, LojaBlocoX.Equipamento);
            Assert.True(rz > 0);
            Assert.Equal(3, loja.Valor("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE CODIGO_FILIAL = '000001' AND ID_BLOCOX = " + rz));
            var xml = XmlDoArquivo(rz);
            Assert.StartsWith("<BLocoX_ReducaoZ", xml.Substring(xml.IndexOf("<BLocoX")));
            Assert.True(Assinado(xml));
            var arquivo = loja.Pasta + @"\BLOCOX\RZ" + LojaBlocoX.Equipamento + loja.DataRz1.ToString("yyyyMMdd") + "0005.xml";
            Assert.True(Assinado(File.ReadAllText(arquivo)));

            AguardarStandBy(); // enquanto a RZ é transmitida, outro pedido é recusado
            var em = main.GerarUmArquivo(2, loja.FimPrimeiroMes, 0, 0, "");
            Assert.NotEqual(rz, em);
            Assert.Equal(3, loja.Valor("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE CODIGO_FILIAL = '000001' AND ID_BLOCOX = " + em));
            Assert.Contains("<BLocoX_Estoque", XmlDoArquivo(em));
            Assert.Equal(0, main.GerarUmArquivo(2, loja.FimPrimeiroMes.AddMonths(1), 0, 0, "")); // com um EM específico em andamento, outro é recusado
            Assert.Contains("Ação não realizada. Existe arquivo de Estoque Mensal sendo gerado ou transmitido no momento.", LojaBlocoX.Mensagens(main));
            Assert.True(File.Exists(loja.Pasta + @"\BLOCOX\EM" + loja.FimPrimeiroMes.ToString("yyyyMM") + ".xml"));
            Assert.DoesNotContain(LojaBlocoX.Mensagens(main), m => m.StartsWith("Erro"));
        }

        [Fact]
        public void GerarUmArquivoAvisaDeParametrosInvalidos()
        {
            main.UsaCertDb = false;
            main.CertSubject = loja.Certificado.Subject;
            loja.Iniciar(main, DateTime.Today, 1);
            LojaBlocoX.Mensagens(main);

            main.GerarUmArquivo(1, loja.DataRz1, 5, 1, "");
            main.GerarUmArquivo(3, loja.DataRz1, 5, 1, LojaBlocoX.Equipamento);
            var mensagens = LojaBlocoX.Mensagens(main);
            Assert.Contains("Parâmetro IdEquipamento é obrigatório quando Tipo = 1.", mensagens);
            Assert.Contains("Parâmetro Tipo (3) com conteúdo inválido.", mensagens);
            Assert.Contains("Parâmetro Tipo (3) com conteúdo inválido para o contexto (1).", mensagens);
        }

        [Fact]
        public void IniciarAvisaDeParametroOuConfiguracaoInvalidos()
        {
            var outro = new Main();
            Assert.False(outro.IniciarBlocoX(false, "sa", "sa", "127.0.0.1," + Beltaro.Testes.Infra.Servicos.PortaSqlServer, "BLOCOX_TESTE", loja.Pasta, "000001", "001",
                LojaBlocoX.Equipamento, "1.0", "123456", DateTime.Today, 0, 7));
            Assert.Contains("Parâmetro BloqueioPAF com conteúdo inválido (7).", LojaBlocoX.Mensagens(outro));

            // banco fora do alcance: o PDV recebe os avisos em vez de uma exceção
            main.IniciarBlocoX(false, "sa", "sa", "127.0.0.1," + Beltaro.Testes.Infra.Servicos.PortaSqlServer, "BANCO_INEXISTENTE", loja.Pasta, "000001", "001",
                LojaBlocoX.Equipamento, "1.0", "123456", DateTime.Today, 0);
            var mensagens = LojaBlocoX.Mensagens(main);
            Assert.Contains(mensagens, m => m.StartsWith("Erro ao tentar conectar com o banco de dados."));
            Assert.Contains(mensagens, m => m.StartsWith("Não foi possível carregar configurações de URLs, CNPJ e certificado digital."));
        }

        [Fact]
        public void GerarArquivosGeraOPrimeiroPendenteDoTipo()
        {
            main.UsaCertDb = false;
            main.CertSubject = loja.Certificado.Subject;
            loja.Iniciar(main, loja.Inicio);
            LojaBlocoX.Mensagens(main);

            Assert.True(main.GerarArquivos(2));
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE TIPO_ARQUIVO = 'EM' AND SITUACAO = 3"));
            Assert.True(main.GerarArquivos(1));
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE TIPO_ARQUIVO = 'RZ' AND SITUACAO = 3"));
        }

        [Fact]
        public void CertificadoDoBancoParaNaChaveDeHardware()
        {
            InserirCertificadoNoBanco();
            loja.Iniciar(main, DateTime.Today);
            LojaBlocoX.Mensagens(main);

            main.GerarUmArquivo(1, loja.DataRz1, 5, 1, LojaBlocoX.Equipamento);
            Assert.Contains(LojaBlocoX.Mensagens(main), m => m.StartsWith("Erro ao Assinar arquivo XML."));
            Assert.Equal(2, loja.Valor("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE TIPO_ARQUIVO = 'RZ'"));
        }

        [Fact]
        public void ArquivoAssinadoParaNaChaveDeHardwareAoTransmitir()
        {
            InserirCertificadoNoBanco();
            main.UsaCertDb = false;
            main.CertSubject = loja.Certificado.Subject;
            loja.Iniciar(main, DateTime.Today);
            var rz = main.GerarUmArquivo(1, loja.DataRz1, 5, 1, LojaBlocoX.Equipamento);

            Assert.True(loja.Aguardar("SELECT COUNT(*) FROM LJ_BLOCOX_LOG_ENVIO_RETORNO WHERE COD_OCORRENCIA = 8 AND ID_BLOCOX = " + rz, 1));
            Assert.Equal(3, loja.Valor("SELECT SITUACAO FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE ID_BLOCOX = " + rz));
            Assert.Equal("", loja.Valor("SELECT ISNULL(RECIBO, '') FROM LJ_BLOCOX_CONTROLE_GERA_XML WHERE ID_BLOCOX = " + rz));
            Assert.Contains("Unmanaged activation is not supported", (string)loja.Valor("SELECT DESCRICAO FROM LJ_BLOCOX_LOG_ENVIO_RETORNO WHERE COD_OCORRENCIA = 8 AND ID_BLOCOX = " + rz));
        }

        [Fact]
        public void CertificadosDoBancoSaoInseridosListadosEInativados()
        {
            InserirCertificadoNoBanco();
            InserirCertificadoNoBanco(); // mesma validade: atualiza o ativo em vez de duplicar
            loja.Iniciar(main, DateTime.Today);
            Assert.Equal("0A1B2C3D4E5F60718293A4B5C6D7E8F9", main.ObterCertificadosDoBanco("000001"));
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM BLOCOX_CERTIFICADO_DIGITAL"));

            using (var con = new System.Data.SqlClient.SqlConnection(loja.Cs))
            {
                var ativo = CertificadoDigitalRepositorio.ObterListaCadeiaDeCertificados("000001", con);
                Assert.False(ativo.INATIVO);
                Assert.Equal(DateTime.Today.AddYears(1), ativo.DATA_FIM_VALIDADE);
                Assert.Equal("00000112345678000195" + "12345678000195", CertificadoDigitalRepositorio.ObterInformacoesAdicionais("000001", con));

                CertificadoDigitalRepositorio.InativarCertificadosPorFilial(ativo.ID.ToString());
                Assert.Equal("", main.ObterCertificadosDoBanco("000001"));
                Assert.Equal(ativo.ID, CertificadoDigitalRepositorio.ObterListaCadeiaDeCertificados("000001", con, true).ID);
            }
            Assert.Throws<Exception>(() => CertificadoDigitalRepositorio.InserirCadeiaDeCertificadoNoBancoDeDados(new CertificadoDigitalModel()));

            // Com dois ativos (o renovado tem outra validade), gravar de novo um deles não sobrescreve o outro.
            InserirCertificadoNoBanco();
            InserirCertificadoNoBanco("FFEEDDCCBBAA", 6);
            InserirCertificadoNoBanco();
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM BLOCOX_CERTIFICADO_DIGITAL WHERE INATIVO = 0 AND CERTIFICADO = 'FFEEDDCCBBAA'"));

            // O certificado de outra filial entra sem tocar nos ativos desta.
            using (var con = new System.Data.SqlClient.SqlConnection(loja.Cs))
            {
                var cmd = new System.Data.SqlClient.SqlCommand(Queries.InserirOuAtualizarCertificadoQuery, con);
                cmd.Parameters.AddWithValue("@codigo_filial", "000002");
                cmd.Parameters.AddWithValue("@certificado", "99AA");
                cmd.Parameters.AddWithValue("@data_ini_validade", DateTime.Today.AddDays(-1));
                cmd.Parameters.AddWithValue("@data_fim_validade", DateTime.Today.AddYears(1));
                cmd.Parameters.AddWithValue("@inativo", false);
                con.Open();
                cmd.ExecuteNonQuery();
            }
            Assert.Equal(1, loja.Valor("SELECT COUNT(*) FROM BLOCOX_CERTIFICADO_DIGITAL WHERE CODIGO_FILIAL = '000002'"));
            Assert.Equal(2, loja.Valor("SELECT COUNT(*) FROM BLOCOX_CERTIFICADO_DIGITAL WHERE CODIGO_FILIAL = '000001' AND INATIVO = 0"));

            // Uma linha que não se lê fecha o leitor: a conexão de quem chamou continua servindo.
            Beltaro.Testes.Infra.Servicos.Executar(loja.Cs, "UPDATE BLOCOX_CERTIFICADO_DIGITAL SET DATA_PARA_TRANSFERENCIA = NULL");
            using (var con = new System.Data.SqlClient.SqlConnection(loja.Cs))
            {
                Assert.ThrowsAny<Exception>(() => CertificadoDigitalRepositorio.ObterListaCadeiaDeCertificados("000001", con));
                Assert.Equal("00000112345678000195" + "12345678000195", CertificadoDigitalRepositorio.ObterInformacoesAdicionais("000001", con));
            }
        }

        [Fact]
        public void GetTableDevolveOErroDaConexaoComOBanco()
        {
            var acesso = new DadosAcesso { strUser = "sa", strPassword = "sa", strSource = "127.0.0.1," + Beltaro.Testes.Infra.Servicos.PortaSqlServer, strCatalog = "BANCO_INEXISTENTE" };
            var tipo = typeof(Main).Assembly.GetType("Beltaro.BlocoX.GetTable");
            var erro = Assert.Throws<System.Reflection.TargetInvocationException>(() =>
                tipo.GetMethod("LoadSelect").Invoke(Activator.CreateInstance(tipo, acesso), new object[] { "SELECT 1", -1 })).InnerException;
            Assert.IsType<System.Data.SqlClient.SqlException>(erro.InnerException);
        }

        [Fact]
        public void BloqueioDoEstoqueValeEntreConexoesAteODesbloqueio()
        {
            var primeiro = new Bloqueio();
            var segundo = new Bloqueio();
            Assert.True(primeiro.BloquearProcessamentoEstoque());
            Assert.False(segundo.BloquearProcessamentoEstoque());
            primeiro.DesbloquearProcessamentoEstoque();
            Assert.True(segundo.BloquearProcessamentoEstoque());
            segundo.DesbloquearProcessamentoEstoque();
        }
    }
}
