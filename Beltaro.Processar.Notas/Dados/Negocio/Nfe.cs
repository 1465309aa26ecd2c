/*
 * Queries one NF-e by its access key through a SOAP consultation service and stores what comes
 * back. TratarRetornosParaNfe loads the environment and parameters into static properties shared
 * by every instance, then calls ConsultarNfe. ConsultarNfe posts a header and a query XML, turns
 * the response into ValueCollection and, when that is not empty, saves the status and the return
 * XML through the static NotasRepositorio. Failures, including a rethrown service error, end in
 * the entry point's catch and are written to the error log.
 */
namespace Beltaro.Processar.Notas.Dados.Negocio
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.ServiceModel;
    using Dados.DTO;
    using Beltaro.Processar.Notas.ServicoNfe;
    using Repositorio;
    using Util;

    public class Nfe : RepositorioBase<NotaDTO>
    {
        /// <summary>
        /// Repositorio de nota.
        /// </summary>
        private static readonly NotasRepositorio NotasRepositorio = new NotasRepositorio();

        /// <summary>
        /// Repositorio de log.
        /// </summary>
        private static readonly LogRepositorio LogRepositorio = new LogRepositorio();

        /// <summary>
        /// Propriedade que guarda parametros da NFe.
        /// </summary>
        private static ParametrosDto Parametros { get; set; }

        /// <summary>
        /// Propriedade que guarda ambiente Nfe.
        /// </summary>
        private static Ambiente AmbienteParam { get; set; }

        /// <summary>
        /// Propriedade para guardar log do banco.
        /// </summary>
        private static DTO.LogDTO LogDto { get; set; }

        /// <summary>
        /// Coleçao de valores encontrados no xml de retorno da NFe.
        /// </summary>
        private static NameValueCollection ValueCollection { get; set; }

        /// <summary>
        /// Trata retorno da Nfe para salvar em banco de dados.
        /// </summary>
        /// <param name="nota">nota a ser consultada.</param>
        public void TratarRetornosParaNfe(NotaDTO nota)
        {
            try
            {
                if (nota == null)
                    return;

                // The environment and parameters are reread on every call, and ConsultarNfe relies
                // on them being set here.
                AmbienteParam = AmbienteParametros;
                var parametroRepositorio = new ParametrosRepositorio();
                Parametros = parametroRepositorio.ObterParametros();
                ConsultarNfe(nota);
            }
            catch (Exception ex)
            {
                LogUtil.GravarLogErro("TratarRetornosParaNfe", $"Não foi possível executar o método ConsultarNfe. Devido ao seguinte erro: {ex.Message}");
            }
        }

        /// <summary>
        /// Consulta Nfe.
        /// </summary>
        /// <param name="nota">Dados Nota.</param>
        private static void ConsultarNfe(NotaDTO nota)
        {
            if (nota == null)
                return;

            // Host and port come from the parameters and go into a plain http URL; a null
            // Parametros throws at this line.
            var urlConsulta = $"http://{Parametros.IpWsNfe}:{Parametros.PortaIpWsNfe}/ServicoConsulta.asmx";

            // The header carries the access key and e-mail, with the last two arguments passed
            // empty; the query body carries only the key.
            var xmlHeader = XmlRepositorio.XmlHeader(nota.Chave_Nfe, nota.Email_Nfe, "", "");

            var xmlConsultaNFe = XmlRepositorio.XmlConsulta(nota.Chave_Nfe);

            // No security mode is set, matching the http scheme of the URL.
            var binding = new BasicHttpBinding
            {
                Name = "ConsultaNfe",
                Security =
                {
                    Mode = BasicHttpSecurityMode.None
                }
            };

            var end = new EndpointAddress(urlConsulta);

            // Envia o xml para a receita
            var consulta = new ServicoConsultaSoapClient(binding, end);

            consulta.Endpoint.Name = "ServicoNfe";

            // On success the client is closed; on any failure it is aborted and the error is
            // rethrown, since closing a faulted WCF channel would itself throw.
            try
            {
                nota.XmlRetorno = consulta.ConsultaCompleta(xmlHeader, xmlConsultaNFe);
                consulta.Close();
            }
            catch
            {
                consulta.Abort();
                throw;
            }

            // Built from the response XML with "infProt"; an empty collection skips every save
            // below.
            ValueCollection = Beltaro.POS1985.BO.XmlData.ConvertXmlToCollection(nota.XmlRetorno, "infProt");

            #region SALVAR RETORNO DO XML

            if (ValueCollection.Count > 0)
            {
                // A response containing "nfeProc" yields option "2", otherwise "3".
                var flag = 1;
                if (!nota.XmlRetorno.Contains("nfeProc"))
                {
                    flag = 2;
                }

                var txtOpcao = flag == 1 ? "2" : "3";

                // NameValueCollection returns null for a missing key, so a response without cStat
                // stores null as the last status.
                nota.Ult_Status_Ret_Consulta = ValueCollection["cStat"];

                NotasRepositorio.AtualizaEdiArquivo(nota);
                NotasRepositorio.AtualizaRetornoSefazNfe(nota.XmlRetorno, txtOpcao, nota.Chave_Nfe);

                if (ValueCollection.Count > 0)
                {
                    ValueCollection["XMotivo"]?.Contains("Rejeicao");
                }

                // The authorization XML is saved only when the note's last status, read back after
                // the updates above, equals 5; the return XML is saved once more on both branches.
                if (NotasRepositorio.ObterUltimoStatusNota(nota) == 5)
                {
                    NotasRepositorio.AtualizaXmlAutorizacaoNfe(nota);
                    NotasRepositorio.AtualizaRetornoSefazNfe(nota.XmlRetorno, txtOpcao, nota.Chave_Nfe);
                }
                else
                {
                    NotasRepositorio.AtualizaRetornoSefazNfe(nota.XmlRetorno, txtOpcao, nota.Chave_Nfe);
                }
            }

            #endregion
        }

        public override System.Collections.Generic.IEnumerable<NotaDTO> GetAll()
        {
            throw new NotImplementedException();
        }

        public override NotaDTO GetById(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Update(NotaDTO entity)
        {
            throw new NotImplementedException();
        }

        public override bool Delete(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Insert(NotaDTO entity)
        {
            throw new NotImplementedException();
        }
    }
}
