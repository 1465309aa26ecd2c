/*
 * Builds two XML request strings by concatenation from an NF-e access key, cutting the emitter
 * CNPJ, series and number out of fixed positions in that key. XmlHeader produces a header with
 * credentials, the key and email delivery details. XmlConsulta produces a status query for one
 * note. Only the user, password and email values are XML-escaped; the key and the fields cut from
 * it go in as they are.
 */
using System;
using System.Security;

namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    public class XmlRepositorio
    {

        /// <summary>
        /// usuario and senha default to empty strings, and only null is rejected for them. A null
        /// chaveNfe fails inside Substring, and a key shorter than 20 characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string XmlHeader(string chaveNfe, string emailNfe, string usuario = "", string senha = "")
        {
            if (usuario == null)
                throw new ArgumentNullException(nameof(usuario));
            if (senha == null)
                throw new ArgumentNullException(nameof(senha));
            // Zero-based start 6 with length 14 takes the key's 7th through 20th characters as the
            // CNPJ.
            var cnpj = chaveNfe.Substring(6, 14);
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> " +
                    "<Cabecalho xmlns=\"http://www.beltaro.com.br/nfe\">" +
                    "<DadosCabecalho>" +
                    "<Usuario>" + SecurityElement.Escape(usuario) + "</Usuario>" +
                    "<Senha>" + SecurityElement.Escape(senha) + "</Senha>" +
                    "<ChaveNFe>" + chaveNfe + "</ChaveNFe>" +
                    "<CNPJEmitente>" + cnpj + "</CNPJEmitente>" +
                    "</DadosCabecalho>" +
                    "<DadosEntrega>" +
                    "<protocolo>Email</protocolo>" +
                    "<endereco>" + SecurityElement.Escape(emailNfe) + "</endereco>" +
                    "<porta>25</porta>" +
                    "<usuario></usuario>" +
                    "<senha></senha>" +
                    "</DadosEntrega>" +
                    "</Cabecalho>";
        }

        public static string XmlConsulta(string chaveNfe)
        {
            if (chaveNfe == null)
                throw new ArgumentNullException(nameof(chaveNfe));
            // For example, series "001" becomes 1 and number "000012345" becomes 12345, because
            // Convert drops leading zeros. Non-digit text throws FormatException, and a key
            // shorter than 34 characters makes Substring throw.
            var cnpj = chaveNfe.Substring(6, 14);
            var serie = chaveNfe.Substring(22, 3);
            var num = chaveNfe.Substring(25, 9);

            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"+
                        "<ConsultaSituacaoBeltaro xmlns=\"http://www.beltaro.com.br/nfe\">"+
                        "<Emitente Cnpj=\"" + cnpj + "\">"+
                        "<Nota Sequencial=\"1\">" +
                        "<Numero>"+Convert.ToInt32(num)+"</Numero>"+
                        "<Serie>"+Convert.ToInt16(serie)+"</Serie>"+
                        "</Nota>"+
                        "</Emitente>"+
                        "</ConsultaSituacaoBeltaro>";
        }
    }
}
