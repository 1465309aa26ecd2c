using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Beltaro.Processar.Notas.Dados.Repositorio;
using Beltaro.Testes.Infra;
using Xunit;

namespace Beltaro.Testes.Notas
{
    /// <summary>
    /// Beltaro.Processar.Notas rodado como os usuários o rodam (mono Beltaro.Processar.Notas.exe, com o .exe.config ao lado),
    /// contra o banco da loja (stand-in do SQL Server) e os stand-ins dos serviços de NF-e (18090) e NFC-e (18091).
    /// </summary>
    public class ProcessarNotasTests
    {
        private const int PortaServicos = 18090;
        private static readonly Lazy<string> banco = new Lazy<string>(CriarBanco);
        private static readonly Random aleatorio = new Random();

        private static string Pasta => AppDomain.CurrentDomain.BaseDirectory;

        private static string CriarBanco()
        {
            var cs = Servicos.CriarBanco("NOTAS_TESTE");
            Servicos.Garantir("ServicosNota", PortaServicos);
            Servicos.Executar(cs,
                "INSERT INTO LOJAS_VAREJO (CODIGO_FILIAL, FILIAL) VALUES ('000001', 'LOJA CENTRO'); " +
                "INSERT INTO LOJAS_VAREJO (CODIGO_FILIAL, FILIAL) VALUES ('000002', 'LOJA SUL'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('IP_WS_NFE', '10.0.0.9'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('PORTA_IP_WS_NFE', '" + PortaServicos + "'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('IP_MIDE_CLIENT', '127.0.0.1'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('PORTA_IP_MIDE_CLIENT', '18099'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('IDENTIFICA_AMBIENTE_NFCE', '2'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('VERSAO_LAYOUT_XML_NFE', '4.00'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('VERSAO_LAYOUT_JSON_NFCE', '1.00'); " +
                "INSERT INTO PARAMETROS (PARAMETRO, VALOR_ATUAL) VALUES ('IMPRESSORA_NFCE', 'NAO'); " +
                "INSERT INTO PARAMETROS_LOJA (CODIGO_FILIAL, PARAMETRO, VALOR_ATUAL) VALUES ('000001', 'IP_WS_NFE', '127.0.0.1'); " +
                "INSERT INTO PARAMETROS_LOJA (CODIGO_FILIAL, PARAMETRO, VALOR_ATUAL) VALUES ('000002', 'IP_WS_NFE', '127.0.0.1'); " +
                "INSERT INTO PARAMETROS_LOJA_TERMINAL (CODIGO_FILIAL, TERMINAL, PARAMETRO, VALOR_ATUAL) VALUES ('000001', '001', 'PORTA_IP_MIDE_CLIENT', '" + (PortaServicos + 1) + "'); " +
                "INSERT INTO PARAMETROS_LOJA_TERMINAL (CODIGO_FILIAL, TERMINAL, PARAMETRO, VALOR_ATUAL) VALUES ('000001', '002', 'IMPRESSORA_NFCE', 'SIM'); " +
                "INSERT INTO PARAMETROS_LOJA_TERMINAL (CODIGO_FILIAL, TERMINAL, PARAMETRO, VALOR_ATUAL) VALUES ('000002', '001', 'PORTA_IP_MIDE_CLIENT', '" + (PortaServicos + 1) + "')");
            return cs;
        }

        /// <summary>Chave de acesso de 44 dígitos (cNF aleatório), com o dígito verificador módulo 11 certo ou errado.</summary>
        private static string Chave(string modelo, int numero, bool valida)
        {
            var corpo = "42" + DateTime.Now.ToString("yyMM") + "12345678000195" + modelo + "001" + numero.ToString("D9") + "1" + aleatorio.Next(10000000, 99999999);
            int soma = 0, peso = 2;
            for (var i = corpo.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (corpo[i] - '0') * peso;
            var dv = soma % 11 < 2 ? 0 : 11 - soma % 11;
            return corpo + (valida ? dv : (dv + 1) % 10);
        }

        /// <summary>Nota pendente; o e-mail tem um "&amp;", que vai escapado no cabeçalho XML da consulta de NF-e.</summary>
        private static void Nota(string filial, int numero, string modelo, string chave, int status, string acao = null)
        {
            Servicos.Executar(banco.Value,
                "INSERT INTO LOJA_NOTA_FISCAL (CODIGO_FILIAL, NF_NUMERO, SERIE_NF, NUMERO_MODELO_FISCAL, CHAVE_NFE, EMAIL_NFE, STATUS_NFE, LOG_STATUS_NFE, LJ_LX_ID_ACAO_PDV, EMISSAO) " +
                $"VALUES ('{filial}', '{numero}', '1', '{modelo}', '{chave}', 'fiscal&vendas@loja.com.br', {status}, 0, {(acao == null ? "NULL" : "'" + acao + "'")}, GETDATE()); " +
                $"INSERT INTO LJ_EDI_ARQUIVO (CHAVE_NFE, CODIGO_FILIAL, NF_NUMERO, SERIE_NF) VALUES ('{chave}', '{filial}', '{numero}', '1'); " +
                $"INSERT INTO LOJA_VENDA (CODIGO_FILIAL, TICKET, DATA_VENDA, NF_NUMERO, SERIE_NF, VALOR_TOTAL, VENDA_CANCELADA) VALUES ('{filial}', 'T{numero}', GETDATE(), '{numero}', '1', 10, 0)");
        }

        private static string Valor(string sql) => Convert.ToString(Servicos.Valor(banco.Value, sql));

        private static string Status(string filial, int numero) =>
            Valor($"SELECT CAST(STATUS_NFE AS VARCHAR(5)) + '/' + CAST(LOG_STATUS_NFE AS VARCHAR(5)) FROM LOJA_NOTA_FISCAL WHERE CODIGO_FILIAL = '{filial}' AND NF_NUMERO = '{numero}'");

        private static bool Logou(string filial, int numero, string procedure) =>
            Valor($"SELECT COUNT(*) FROM LOJA_NOTA_FISCAL_LOG WHERE CODIGO_FILIAL = '{filial}' AND NF_NUMERO = '{numero}' AND PROCEDURE_GRAVAR = '{procedure}'") != "0";

        /// <summary>Escreve o Beltaro.Processar.Notas.exe.config da loja (terminal 001).</summary>
        private static string Configurar(string filial)
        {
            var config = Path.Combine(Pasta, "Beltaro.Processar.Notas.exe.config");
            new XDocument(new XElement("configuration", new XElement("appSettings",
                new[] { ("ConnectionString", banco.Value), ("ConnectionStringEntity", banco.Value), ("Codigofilial", filial), ("Terminal", "001"), ("QtdeDiasPendencias", "5") }
                    .Select(c => new XElement("add", new XAttribute("key", c.Item1), new XAttribute("value", c.Item2))))))
                .Save(config);
            return config;
        }

        /// <summary>Roda mono Beltaro.Processar.Notas.exe com o .exe.config da loja.</summary>
        private static void Executar(string filial)
        {
            Configurar(filial);
            var p = Process.Start(new ProcessStartInfo("mono", "Beltaro.Processar.Notas.exe")
            {
                WorkingDirectory = Pasta,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            var erro = p.StandardError.ReadToEndAsync();
            var saida = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, saida + erro.Result);
        }

        [Fact]
        public void ProcessaAsNotasPendentesDaLoja()
        {
            var nfeAutorizada = Chave("55", 101, true);
            var nfceCancelar = Chave("65", 203, true);
            Nota("000001", 101, "55", nfeAutorizada, 1);
            Nota("000001", 102, "55", Chave("55", 102, false), 1);
            Nota("000001", 201, "65", Chave("65", 201, true), 1, "A");
            Nota("000001", 202, "65", Chave("65", 202, true), 1, "R");
            Nota("000001", 203, "65", nfceCancelar, 40, "C");
            Nota("000001", 204, "65", Chave("65", 204, false), 50, "I");
            Nota("000001", 206, "65", Chave("65", 206, true), 50, "I");
            Nota("000001", 205, "65", Chave("65", 205, false), 1, "A");

            Executar("000001");

            Assert.Equal("5/0", Status("000001", 101));
            Assert.Equal(15, Valor("SELECT PROTOCOLO_AUTORIZACAO_NFE FROM LOJA_NOTA_FISCAL WHERE NF_NUMERO = '101'").Length);
            Assert.Contains("<nfeProc", Valor("SELECT XML_RETORNO FROM LOJA_NOTA_FISCAL WHERE NF_NUMERO = '101'"));
            Assert.Equal("100", Valor($"SELECT ULT_STATUS_RET_CONSULTA FROM LJ_EDI_ARQUIVO WHERE CHAVE_NFE = '{nfeAutorizada}'"));
            Assert.Equal("3/0", Status("000001", 102));
            Assert.Equal("236", Valor("SELECT MAX(R.CSTAT) FROM LJ_NFE_RETORNO_SEFAZ R INNER JOIN LOJA_NOTA_FISCAL N ON N.CHAVE_NFE = R.CHAVE_NFE WHERE N.NF_NUMERO = '102'"));

            Assert.Equal("5/0", Status("000001", 201));
            Assert.True(Logou("000001", 201, "LX_RECEBIMENTO_PROTOCOLO_NFCE_SEFAZ"));
            Assert.Equal("3/0", Status("000001", 202));
            Assert.True(Logou("000001", 202, "LX_RECEBIMENTO_REJEICAO_NFCE_SEFAZ"));
            Assert.Equal("3/0", Status("000001", 205));
            Assert.True(Logou("000001", 205, "LX_RECEBIMENTO_REJEICAO_NFCE_SEFAZ"));
            // Cancelamento e inutilização são pedidos nesta passada e confirmados pela consulta da próxima.
            Assert.Equal("40/0", Status("000001", 203));
            Assert.Equal("135", Valor($"SELECT ULT_STATUS_RET_CONSULTA FROM LJ_EDI_ARQUIVO WHERE CHAVE_NFE = '{nfceCancelar}'"));
            Assert.True(Logou("000001", 203, "LX_AGENDAMENTO_CANCELAMENTO_NFCE_SEFAZ"));
            Assert.Equal("50/0", Status("000001", 204));
            Assert.True(Logou("000001", 204, "LX_AGENDAMENTO_INUTILIZACAO_NFCE_SEFAZ"));
            Assert.Equal("", Valor("SELECT ISNULL(E.ULT_STATUS_RET_CONSULTA, '') FROM LJ_EDI_ARQUIVO E WHERE E.NF_NUMERO = '206'")); // autorizada: não se pede a inutilização

            Executar("000001");

            Assert.Equal("49/1", Status("000001", 203));
            Assert.True(Logou("000001", 203, "LX_PROTOCOLO_CANCELAMENTO_NFCE_SEFAZ"));
            Assert.Equal("59/1", Status("000001", 204));
            Assert.Equal("50/0", Status("000001", 206));
            Assert.True(Logou("000001", 204, "LX_PROTOCOLO_INUTILIZACAO_NFCE_SEFAZ"));
            Assert.StartsWith("QUEBRA NA SEQUENCIA", Valor("SELECT MOTIVO_CANCELAMENTO_NFE FROM LOJA_NOTA_FISCAL WHERE NF_NUMERO = '204'"));
            Assert.Equal("2", Valor("SELECT COUNT(*) FROM LOJA_VENDA WHERE CODIGO_FILIAL = '000001' AND VENDA_CANCELADA = 1"));
            Assert.Equal("0", Valor("SELECT COUNT(*) FROM LOJA_VENDA WHERE CODIGO_FILIAL = '000001' AND VENDA_CANCELADA = 1 AND NF_NUMERO NOT IN ('203', '204')"));
        }

        [Fact]
        public void NFeSemInfProtFicaComoEstava()
        {
            var ilegivel = Chave("55", 301, true).Substring(0, 43) + "X";
            Nota("000002", 301, "55", ilegivel, 1);

            Executar("000002");

            Assert.Equal("1/0", Status("000002", 301));
            Assert.Equal("", Valor($"SELECT ULT_STATUS_RET_CONSULTA FROM LJ_EDI_ARQUIVO WHERE CHAVE_NFE = '{ilegivel}'"));
            Assert.Equal("0", Valor($"SELECT COUNT(*) FROM LJ_NFE_RETORNO_SEFAZ WHERE CHAVE_NFE = '{ilegivel}'"));
        }

        [Fact]
        public void ObterParametrosDaLojaETerminal()
        {
            var dominio = AppDomain.CreateDomain("Notas", null, new AppDomainSetup { ApplicationBase = Pasta, ConfigurationFile = Configurar("000001") });
            try
            {
                dominio.DoCallBack(ObterParametros);
                Assert.Equal("127.0.0.1|18090|http://127.0.0.1:18091|2|4.00|1.00|NAO", dominio.GetData("parametros"));
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
        }

        private static void ObterParametros()
        {
            var p = new ParametrosRepositorio().ObterParametros();
            AppDomain.CurrentDomain.SetData("parametros", string.Join("|", p.IpWsNfe, p.PortaIpWsNfe, p.UrlEnvio, p.Identificaambientenfce, p.VersaoLayoutXmlNfe, p.VersaoLayoutJsonNfce, p.Impressoranfce));
        }
    }
}
