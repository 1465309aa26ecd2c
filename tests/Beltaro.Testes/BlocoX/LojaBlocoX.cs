using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Beltaro.BlocoX;
using Beltaro.Testes.Infra;

namespace Beltaro.Testes.BlocoX
{
    /// <summary>Banco de uma loja de SC com duas reduções Z e estoque, o stand-in da SEF/SC e o certificado da loja no repositório do usuário.</summary>
    public class LojaBlocoX : IDisposable
    {
        public const int PortaSef = 18080;
        public const string Equipamento = "BE0123456789";
        public readonly string Cs;
        public readonly X509Certificate2 Certificado;
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "blocox-" + Guid.NewGuid().ToString("N"));
        /// <summary>Início do Bloco X: dois meses fechados atrás.</summary>
        public readonly DateTime Inicio = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
        public DateTime DataRz1 => Inicio.AddDays(9);
        public DateTime DataRz2 => Inicio.AddDays(10);
        public DateTime FimPrimeiroMes => Inicio.AddMonths(1).AddDays(-1);

        private static string D(DateTime d) => "'" + d.ToString("yyyyMMdd") + "'";

        public LojaBlocoX()
        {
            Servicos.Garantir("SefBlocoX", PortaSef);
            Cs = Servicos.CriarBanco("BLOCOX_TESTE");
            Certificado = Certificados.Instalar("LOJA CENTRO LTDA " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var url = "http://127.0.0.1:" + PortaSef + "/wsDfeSiv/Recepcao.asmx";
            Servicos.Executar(Cs,
                "INSERT INTO FILIAIS (FILIAL, MATRIZ, CGC_CPF, EMPRESA, REDE_LOJAS) VALUES ('LOJA CENTRO', 'LOJA CENTRO', '12345678000195', '1', '01') " +
                "INSERT INTO CADASTRO_CLI_FOR (NOME_CLIFOR, CGC_CPF, RG_IE, UF, CIDADE, RAZAO_SOCIAL) VALUES ('LOJA CENTRO', '12345678000195', '251234567', 'SC', 'FLORIANOPOLIS', 'LOJA CENTRO LTDA') " +
                "INSERT INTO LOJAS_VAREJO (CODIGO_FILIAL, FILIAL) VALUES ('000001', 'LOJA CENTRO') " +
                "INSERT INTO LX_CONFIG_BLOCOX (UF, URL_ENVIO, URL_CONSULTA, INATIVO) VALUES ('SC', '" + url + "', '" + url + "', 0) " +
                "INSERT INTO PARAMETROS_LOJA (CODIGO_FILIAL, PARAMETRO, VALOR_ATUAL) VALUES ('000001', 'ECNPJ_A1_1', '" + Certificado.Subject + "') " +
                "INSERT INTO LOJA_IMPRESSORAS_FISCAIS (CODIGO_FILIAL, ID_IMPRESSORA, NUMERO_DE_SERIE, TERMINAL, MODELO, FIRMWARE, ID_EQUIPAMENTO, MF_ADICIONAL, TIPO_ECF, MARCA, ECF, CNPJ_ESTABELECIMENTO, IE_ESTABELECIMENTO) " +
                "VALUES ('000001', 1, '" + Equipamento + "', '001', 'MP-4200 TH FI', '01.00.02', '" + Equipamento + "', '', 'ECF-IF', 'BEMATECH', 1, '12345678000195', '251234567') " +
                "INSERT INTO LOJA_CONTROLE_FISCAL (CODIGO_FILIAL, TERMINAL, DATA_FISCAL, FILIAL, ID_EQUIPAMENTO, ECF, GT_INICIAL, GT_FINAL, CF_INICIAL, CF_FINAL, QTDE_REDUCOES_Z, CONTADOR_REINICIO_OPERACAO, TOTAL_BRUTO, TOTAL_CANCELADO, TOTAL_DESCONTO, DATA_HORA_REDUCAO_Z) " +
                "VALUES ('000001', '001', " + D(DataRz1) + ", 'LOJA CENTRO', '" + Equipamento + "', 1, 1000, 1550, 100, 130, 5, 1, 550, 20, 10, " + D(DataRz1) + ") " +
                "INSERT INTO LOJA_CONTROLE_FISCAL (CODIGO_FILIAL, TERMINAL, DATA_FISCAL, FILIAL, ID_EQUIPAMENTO, ECF, GT_INICIAL, GT_FINAL, CF_INICIAL, CF_FINAL, QTDE_REDUCOES_Z, CONTADOR_REINICIO_OPERACAO, TOTAL_BRUTO, TOTAL_CANCELADO, TOTAL_DESCONTO, DATA_HORA_REDUCAO_Z) " +
                "VALUES ('000001', '001', " + D(DataRz2) + ", 'LOJA CENTRO', '" + Equipamento + "', 1, 1550, 1800, 131, 150, 6, 1, 250, 0, 0, " + D(DataRz2) + ") " +
                "INSERT INTO PRODUTOS (PRODUTO, DESC_PRODUTO, UNIDADE) VALUES ('0001', 'CAMISETA', 'UN') " +
                "INSERT INTO ESTOQUE_PRODUTOS (CODIGO_FILIAL, PRODUTO, DATA_ESTOQUE, QTDE_ESTOQUE, VALOR_UNITARIO) VALUES ('000001', '0001', " + D(Inicio.AddDays(2)) + ", 8, 39.90)");
            new Main().Gravar(new ConfigFile { InfoConexao = new InfoConexaoModel { Servidor = "127.0.0.1", ConnectionString = Cs }, CodigoFilial = "000001" });
        }

        /// <summary>BX.cfg ao lado da DLL do Bloco X, como a configuração do PDV grava.</summary>
        public static readonly string Cfg = Path.GetDirectoryName(typeof(Main).Assembly.Location) + "\\BX.cfg";

        /// <summary>Inicia o Bloco X como o PDV faz.</summary>
        public Main Iniciar(Main main, DateTime inicio, int tipoArquivo = 0)
        {
            main.IniciarBlocoX(false, "sa", "sa", "127.0.0.1," + Servicos.PortaSqlServer, "BLOCOX_TESTE", Pasta, "000001", "001",
                Equipamento, "1.0", "123456", inicio, tipoArquivo);
            return main;
        }

        public static string[] Mensagens(Main main)
        {
            var lista = new System.Collections.Generic.List<string>();
            for (var m = main.MessagePdv(); m != ""; m = main.MessagePdv()) lista.Add(m);
            return lista.ToArray();
        }

        public object Valor(string sql) => Servicos.Valor(Cs, sql);

        /// <summary>Espera (até 60 s) a consulta devolver o valor esperado.</summary>
        public bool Aguardar(string sql, object esperado)
        {
            for (int i = 0; i < 600; i++)
            {
                if (Equals(Convert.ToString(Valor(sql)), Convert.ToString(esperado))) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            File.Delete(Cfg);
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(Certificado);
            }
        }
    }
}
