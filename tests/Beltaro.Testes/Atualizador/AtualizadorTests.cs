using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Beltaro.POS1985.BO;
using Beltaro.POS1985.BO.DAL;
using Beltaro.Testes.Infra;
using Microsoft.Win32;
using Xunit;

namespace Beltaro.Testes.Atualizador
{
    public class AtualizadorTests : IDisposable
    {
        private const string App = "POS1985 Testes";
        // Instalação em rede (\\servidor\pasta\); no Mono o caminho UNC é um nome relativo à pasta atual.
        private const string Diretorio = @"\\localhost\Beltaro\";
        private static readonly string Temp = Path.GetTempPath() + @"BeltaroUpdate\";
        private readonly string cs;

        public AtualizadorTests()
        {
            cs = Servicos.CriarBanco("ATUALIZADOR_TESTE");
            Servicos.Executar(cs,
                "INSERT INTO FILIAIS (FILIAL, MATRIZ, CGC_CPF, EMPRESA, REDE_LOJAS) VALUES ('LOJA CENTRO', 'LOJA CENTRO', '12345678000190', 'EMPRESA X', 'REDE 1') " +
                "INSERT INTO CADASTRO_CLI_FOR (NOME_CLIFOR, CGC_CPF, RG_IE, UF, CIDADE, DDD1, RAZAO_SOCIAL, ENDERECO, EMAIL) VALUES ('LOJA CENTRO', '12345678000190', '250000000', 'SC', 'FLORIANOPOLIS', '48', 'LOJA CENTRO LTDA', 'RUA A, 1', 'loja@x.com') " +
                "INSERT INTO LOJAS_VAREJO (CODIGO_FILIAL, FILIAL) VALUES ('000001', 'LOJA CENTRO') " +
                "INSERT INTO PARAMETROS (PARAMETRO, DESC_PARAMETRO, VALOR_ATUAL) VALUES ('VERSAO_SERVICE_PACK_LOJA', 'Service pack da loja', '7.1.0 SP 3') " +
                "INSERT INTO PARAMETROS (PARAMETRO, DESC_PARAMETRO, VALOR_ATUAL) VALUES ('URL_ATUALIZACAO', 'Endereço de atualização', 'http://geral') " +
                "INSERT INTO PARAMETROS_LOJA (CODIGO_FILIAL, PARAMETRO, VALOR_ATUAL) VALUES ('000001', 'URL_ATUALIZACAO', 'http://loja') " +
                "INSERT INTO PARAMETROS_LOJA_TERMINAL (CODIGO_FILIAL, TERMINAL, PARAMETRO, VALOR_ATUAL) VALUES ('000002', '001', 'URL_ATUALIZACAO', 'http://outra')");
            var b = new SqlConnectionStringBuilder(cs);
            using (var chave = Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\" + App))
            {
                chave.SetValue("Default directory", Diretorio);
                chave.SetValue("Server", b.DataSource);
                chave.SetValue("Windows authentication", "0");
                chave.SetValue("User name", b.UserID);
                chave.SetValue("Database", b.InitialCatalog);
                chave.SetValue("Código da loja", "000001");
                chave.SetValue("Terminal", "001");
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Beltaro Sistemas\" + App, false);
            if (Directory.Exists(Diretorio)) Directory.Delete(Diretorio, true);
        }

        private static string ArquivoTemporario()
        {
            Directory.CreateDirectory(Temp);
            var arquivo = Path.Combine(Temp, "pacote-" + Guid.NewGuid().ToString("N") + ".zip");
            File.WriteAllText(arquivo, "pacote");
            return arquivo;
        }

        private static void Instalado(string versao)
        {
            Directory.CreateDirectory(Diretorio + "ServicePack");
            File.WriteAllText(Path.Combine(Diretorio + "ServicePack", "PackInfo.bin"), versao);
        }

        [Fact]
        public void LimparAmbienteEsvaziaATemporariaQuandoOServicePackInstaladoEhODoBanco()
        {
            Instalado("7.1.0 SP 3");
            var arquivo = ArquivoTemporario();
            new Beltaro.POS1985.BO.Infra { AppName = App, LxHash = "sa" }.LimparAmbiente();
            Assert.False(File.Exists(arquivo));
        }

        [Fact]
        public void LimparAmbienteMantemATemporariaQuandoAsVersoesDiferem()
        {
            Instalado("7.1.0 SP 2");
            var arquivo = ArquivoTemporario();
            new Beltaro.POS1985.BO.Infra { AppName = App, LxHash = "sa" }.LimparAmbiente();
            Assert.True(File.Exists(arquivo));

            Instalado("7.1.0 SP 3");
            using (var chave = Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\" + App))
                chave.SetValue("Database", "BANCO_INEXISTENTE"); // banco fora do alcance: a versão do banco vem vazia
            new Beltaro.POS1985.BO.Infra { AppName = App, LxHash = "sa" }.LimparAmbiente();
            Assert.True(File.Exists(arquivo));
            File.Delete(arquivo);
        }

        [Fact]
        public void BuscaParametrosTrazOsValoresDaLojaEONomeOuOPadrao()
        {
            var dal = new ParametrosDAL(cs, false, App);
            var parametros = dal.BuscaParametros();
            Assert.Equal(2, parametros.Rows.Count);
            Assert.Equal("http://loja", dal.BuscaParametroPorNome("URL_ATUALIZACAO", "padrao", parametros));
            Assert.Equal("7.1.0 SP 3", dal.BuscaParametroPorNome("VERSAO_SERVICE_PACK_LOJA", "padrao", parametros));
            Assert.Equal("padrao", dal.BuscaParametroPorNome("NAO_EXISTE", "padrao", parametros));
            Assert.Equal("padrao", dal.BuscaParametroPorNome("URL_ATUALIZACAO", "padrao", null));
        }

        [Fact]
        public void LoadLocalInformationTrazALojaDoRegistro()
        {
            var info = new LocalInformationDAL(cs, false, App).LoadLocalInformation();
            var loja = Assert.Single(info.Rows.Cast<System.Data.DataRow>());
            Assert.Equal("LOJA CENTRO", loja["FILIAL"]);
            Assert.Equal("12345678000190", loja["CGC_CPF"]);
            Assert.Equal("EMPRESA X", loja["EMPRESA"]);
            Assert.Equal("15", loja["VERSAO_SQL"]);

            using (var chave = Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\" + App))
                chave.SetValue("Código da loja", "");
            Assert.Null(new LocalInformationDAL(cs, false, App).LoadLocalInformation());
        }
    }
}
