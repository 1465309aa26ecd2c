using System;
using System.Linq;
using System.Xml;
using Beltaro.POS1985.BO;
using Xunit;

namespace Beltaro.Testes.Atualizador
{
    public class XmlDataTests
    {
        private static string Parametro(string xml, string id)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("//Parameter[@id='" + id + "']").InnerText;
        }

        [Fact]
        public void MontaAsRequisicoesDeVersaoEDePacote()
        {
            var versao = XmlData.XmlGetVersaoPorCNPJ(new DateTime(2024, 3, 9));
            Assert.Equal("2024-03-09", Parametro(versao, "DATA"));

            var pacote = XmlData.XmlGetPacoteAtualizacao("12345678000190", "7.1.20.3", "TK");
            Assert.Equal(new[] { "12345678000190", "NULL", "7", "1", "20", "3", "TK" },
                new[] { "CNPJ", "ID_BELTARO", "VERSAO_MAIOR", "VERSAO_MENOR", "VERSAO_BUILD", "REVISAO", "TOKEN" }.Select(id => Parametro(pacote, id)));
            Assert.Equal("42", Parametro(XmlData.XmlGetPacoteAtualizacao("1", "7.1.20.3", "TK", "42"), "ID_BELTARO"));
        }

        [Fact]
        public void ConverteORetornoEmColecaoEEmTabela()
        {
            var retorno = "<Retorno><Pacote><VERSION_NAME>7.1 SP2</VERSION_NAME><NOME_ARQUIVO>sp2.zip</NOME_ARQUIVO></Pacote></Retorno>";

            var colecao = XmlData.ConvertXmlToCollection(retorno, "Pacote");
            Assert.Equal("7.1 SP2", colecao["VERSION_NAME"]);
            Assert.Equal("sp2.zip", colecao["NOME_ARQUIVO"]);
            Assert.Null(XmlData.ConvertXmlToCollection("não é xml", "Pacote"));

            var tabela = XmlData.ParseXML(retorno);
            Assert.Equal("7.1 SP2", tabela.Rows[0]["VERSION_NAME"]);
            Assert.Equal("sp2.zip", tabela.Rows[0]["NOME_ARQUIVO"]);
        }
    }
}
