using System;
using System.IO;
using System.Reflection;
using Beltaro.BlocoX;
using Beltaro.BlocoX.Util;
using Xunit;

namespace Beltaro.Testes.BlocoX
{
    public class ArquivoConfiguracaoTests : IDisposable
    {
        // O BX.cfg fica ao lado da DLL do Bloco X, com o separador do Windows como o código o monta.
        private static readonly string Cfg = LojaBlocoX.Cfg;

        public void Dispose() => File.Delete(Cfg);

        [Fact]
        public void GravarELerMantemAsConfiguracoesDoBXcfg()
        {
            var conexao = "data source=127.0.0.1,14330;initial catalog=LOJA;user id=sa;password=sa;";
            new Main { CertSubject = "CN=Loja Teste, O=Beltaro" }.Gravar(new ConfigFile
            {
                InfoConexao = new InfoConexaoModel { Servidor = "127.0.0.1,14330", BD = "LOJA", Usuario = "sa", Senha = "sa", AW = false, ConnectionString = conexao },
                CodigoFilial = "000001",
                CertDb = true,
                DataIniBX = new DateTime(2024, 1, 1),
                DataIniBXValida = true
            });

            var main = new Main();
            main.Ler();
            var lido = (ConfigFile)typeof(Main).GetProperty("ConfigFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);

            Assert.Equal("CN=Loja Teste, O=Beltaro", main.CertSubject);
            Assert.Equal(new[] { "127.0.0.1,14330", "LOJA", "sa", "sa", conexao },
                new[] { lido.InfoConexao.Servidor, lido.InfoConexao.BD, lido.InfoConexao.Usuario, lido.InfoConexao.Senha, lido.InfoConexao.ConnectionString });
            Assert.False(lido.InfoConexao.AW);
            Assert.True(lido.CertDb);
            Assert.True(lido.DataIniBXValida);
            Assert.Equal(new DateTime(2024, 1, 1), lido.DataIniBX);
            Assert.Equal("000001", lido.CodigoFilial);
            Assert.Equal(conexao, ConnectionStringUtil.GetConnectionString());
        }

        [Fact]
        public void SemBXcfgNaoHaStringDeConexao()
        {
            File.Delete(Cfg);
            Assert.Equal("", ConnectionStringUtil.GetConnectionString());
        }

        [Fact]
        public void MessagePdvDeUmMainNovoVemVazio()
        {
            Assert.Equal("", new Main().MessagePdv());
        }
    }
}
