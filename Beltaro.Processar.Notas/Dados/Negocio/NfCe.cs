/*
 * Queries the status of one NFC-e and then acts on it according to the action code stored on the
 * note. Depending on that code and the query result, it records an authorization or rejection, or
 * sends a cancellation or inutilization request. TratarRetornosParaNfce is the entry point: it
 * loads the environment and parameters into static properties that ConsultarNfce, CancelarNfCe and
 * InutilizarNfce then read, so it sets them before calling anything else. Each step overwrites the
 * shared static LogDto and writes it through LogRepositorio, and status changes go through the
 * static NotasRepositorio. An exception raised anywhere in the flow is caught at the entry point
 * and written to the error log.
 */
namespace Beltaro.Processar.Notas.Dados.Negocio
{
    using System;
    using DTO;
    using Repositorio;
    using NFCe.FoxPro;
    using Beltaro.Processar.Notas.Util;

    /// <summary>
    /// Inherits RepositorioBase&lt;NotaDTO&gt;, which supplies the AmbienteParametros read at the
    /// start of each run; the static fields and properties below are shared by every instance, so
    /// each run overwrites them for all.
    /// </summary>
    internal class NfCe : RepositorioBase<NotaDTO>
    {
        /// <summary>
        /// Acao de aprovacao.
        /// </summary>
        private const string Aprovacao = "A";

        /// <summary>
        /// Acao de rejeicao.
        /// </summary>
        private const string Rejeicao = "R";

        /// <summary>
        /// Acao de cancelamento.
        /// </summary>
        private const string Cancelamento = "C";

        /// <summary>
        /// Acao de inutilizacao.
        /// </summary>
        private const string Inutilizacao = "I";

        /// <summary>
        /// Cancelar e emitir proxima em contingencia.
        /// </summary>
        private const string CancelarEmitirProximaContingencia = "CPC";

        /// <summary>
        /// Repositorio de nota.
        /// </summary>
        private static readonly NotasRepositorio NotasRepositorio = new NotasRepositorio();

        /// <summary>
        /// Repositorio de log.
        /// </summary>
        private static readonly LogRepositorio LogRepositorio = new LogRepositorio();

        /// <summary>
        /// Propriedade que guarda parametros da NFCE.
        /// </summary>
        private static ParametrosDto Parametros { get; set; }

        /// <summary>
        /// Propriedade que guarda ambiente NFCE.
        /// </summary>
        private static Util.Ambiente AmbienteParam { get; set; }

        /// <summary>
        /// Propriedade para guardar log do banco.
        /// </summary>
        private static DTO.LogDTO LogDto { get; set; }

        /// <summary>
        /// Trata retorno de NFC-e para salvar em banco de dados
        /// </summary>
        /// <param name="nota">Dados Nota.</param>
        public void TratarRetornosParaNfce(NotaDTO nota)
        {
            // A null note ends the call before any static state is touched, so nothing is logged.
            if (nota == null)
                return;

            // Copies the inherited environment into the static property whose
            // ConnectionStringEntity is given to each NFC-e request object built in this class.
            AmbienteParam = AmbienteParametros;
            try
            {
                // Parameters are reloaded on every call rather than cached, so a change to them
                // takes effect on the next note; if ObterParametros yields null, the query sends
                // nothing and the note is left as it is.
                var parametroRepositorio = new ParametrosRepositorio();
                Parametros = parametroRepositorio.ObterParametros();
                // The query result drives the reprocessing; a null result (no parameters) makes
                // ReprocessarNfce return at once.
                var retorno = ConsultarNfce(nota);
                ReprocessarNfce(nota, retorno);
            }
            catch (Exception ex)
            {
                // Only the exception message is kept in the log text, not the stack trace or which
                // note failed.
                LogUtil.GravarLogErro("TratarRetornosParaNfce",$"Não foi possível executar o método TratarRetornosParaNfce. Devido ao seguinte erro: {ex.Message}");
            }
        }   

        /// <summary>
        ///  Consulta retorno NFC-E.
        /// </summary>
        /// <param name="nota">Dados nota.</param>
        /// <returns>Retornos da NFC-E.]</returns>
        private static RetornoNFCe ConsultarNfce(NotaDTO nota)
        {
            // Returns null, which ReprocessarNfce treats as nothing to do.
            if (nota == null)
                return null;

            // AmbienteParam must already have been set by TratarRetornosParaNfce; reading
            // ConnectionStringEntity from a null AmbienteParam would throw NullReferenceException
            // here.
            var consultaNFCe = new ConsultaNFCe
            {
                ConnectionString = AmbienteParam.ConnectionStringEntity
            };

            if (Parametros != null)
            {
                // Builds the query payload for this branch, number and series; the three string
                // arguments go in literally as "false", "true" and "1", and this call uses the XML
                // NF-e layout version, whereas inutilization uses the JSON NFC-e one.
                consultaNFCe.FromImpressaoNFCe(nota.Filial, nota.Nf_numero, nota.Serie_Nf, "false", "true", "1", Parametros.VersaoLayoutXmlNfe,
                    Convert.ToInt16(Parametros.Identificaambientenfce));
            }

            // The payload and its return text are copied onto the note so that the log entries
            // written later in ReprocessarNfce can include them.
            nota.StrJson = consultaNFCe.StrJson;
            nota.StrJsonRetorn = consultaNFCe.StrJsonRetorn;

            // The first log entry records the generated JSON before anything is sent; it is
            // written even when Parametros is null and nothing will be sent.
            LogDto = new DTO.LogDTO
            {
                XMLProcedureGravar = "LX_GERA_CONSULTA_NFCE_SEFAZ",
                ERRMSG = "",
                MSG_Retorno = "ARQUIVO JSON GERADO COM SUCESSO." + Environment.NewLine + nota.StrJson,
                ChaveNFe = "",
                Codigo_filial = nota.Codigo_filial,
                NFNumero = nota.Nf_numero,
                SerieNF = nota.Serie_Nf,
                COD_LAYOUT = "9990",
                GuidVendaSAT = ""
            };

            // Written through the shared LogDto property, which later steps overwrite.
            LogRepositorio.GravarLog(LogDto);

            // Stays null when Parametros is null, which stops the whole flow after this method.
            RetornoNFCe retornoNfCe = null;

            if (Parametros != null)
            {
                // A note-level URL overrides the configured one: an empty or null Url_Envio falls
                // back to Parametros.UrlEnvio, and any other value is used as it is.
                var urlEnvio = string.IsNullOrEmpty(nota.Url_Envio) ? Parametros.UrlEnvio : nota.Url_Envio;

                // Sends the query; the fields of the returned object that ReprocessarNfce branches
                // on are cStat, xMotivo, Autorizacao and CancInut.
                retornoNfCe = consultaNFCe.Consulta(urlEnvio);

                // A second entry, under a different procedure name, marks that the query was sent;
                // its message still carries the request JSON (StrJson), not the response.
                LogDto = new DTO.LogDTO {
                    XMLProcedureGravar = "LX_ENVIA_CONSULTA_NFCE_SEFAZ",
                    ERRMSG = "",
                    MSG_Retorno = "ARQUIVO JSON GERADO COM SUCESSO." + Environment.NewLine + nota.StrJson,
                    ChaveNFe = "",
                    Codigo_filial = nota.Codigo_filial,
                    NFNumero = nota.Nf_numero,
                    SerieNF = nota.Serie_Nf,
                    COD_LAYOUT = "9990",
                    GuidVendaSAT = ""
                };
                
                LogRepositorio.GravarLog(LogDto);
            }

            return retornoNfCe;
        }

        /// <summary>
        /// Cancelar NFC-e.
        /// </summary>
        /// <param name="nota">Nota.</param>
        /// <returns>Retornos NFC-E.</returns>
        private static RetornoNFCe CancelarNfCe(NotaDTO nota)
        {
            // Requires parameters as well as a note; without them no cancellation is built or
            // sent, and null is returned, which the caller reads as not scheduled.
            if (nota != null && Parametros != null)
            {
                var cancelaNFCe = new CancelaNFCe
                {
                    ConnectionString = AmbienteParam.ConnectionStringEntity
                };

                // Atualiza a nota de cancelamento
                //Filial, numero da nota, serie da NFCE, versão json, ambiente
                cancelaNFCe.FromImpressaoNFCe(nota.Filial, nota.Nf_numero, nota.Serie_Nf, "1.00", Convert.ToInt16(Parametros.Identificaambientenfce));

                // Replaces the query payload on the note with the cancellation payload, so log
                // entries written after this call show the cancellation JSON.
                nota.StrJson = cancelaNFCe.StrJson;
                nota.StrJsonRetorn = cancelaNFCe.StrJsonRetorn;

                // Logged before sending, with the cancellation return text that FromImpressaoNFCe
                // produced.
                LogDto = new DTO.LogDTO
                {
                    XMLProcedureGravar = "LX_AGENDAMENTO_CANCELAMENTO_NFCE_SEFAZ",
                    ERRMSG = "",
                    MSG_Retorno = "Cancelamento da NFC-e agendado: " + Environment.NewLine + "ARQUIVO RETORNO: " + Environment.NewLine + nota.StrJsonRetorn,
                    ChaveNFe = "",
                    Codigo_filial = nota.Codigo_filial,
                    NFNumero = nota.Nf_numero,
                    SerieNF = nota.Serie_Nf,
                    COD_LAYOUT = "9990",
                    GuidVendaSAT = ""
                };

                LogRepositorio.GravarLog(LogDto);

                // Uses the same URL fallback as the query.
                var urlEnvio = string.IsNullOrEmpty(nota.Url_Envio) ? Parametros.UrlEnvio : nota.Url_Envio;

                var retornoNfCe = cancelaNFCe.Cancela(urlEnvio);
                // The status of the cancellation response becomes the note's last consulted status
                // and is saved through AtualizaEdiArquivo before returning.
                nota.Ult_Status_Ret_Consulta = retornoNfCe.cStat;

                NotasRepositorio.AtualizaEdiArquivo(nota);

                // ReprocessarNfce takes any non-null result as a scheduled cancellation, whatever
                // its cStat holds.
                return retornoNfCe;
            }

            return null;
        }

        /// <summary>
        /// Inutilizar NFC-E.
        /// </summary>
        /// <param name="nota">Nota.</param>
        /// <returns>Retorno NFC_E.</returns>
        private static RetornoNFCe InutilizarNfce(NotaDTO nota)
        {
            // Has the same preconditions as CancelarNfCe: a null note or null parameters return
            // null without sending anything.
            if (nota != null && Parametros != null)
            {
                var inutilizaNFCe = new InutilizaNFCe
                {
                    ConnectionString = AmbienteParam.ConnectionStringEntity
                };

                // Atualiza a nota de inutilizacao
                const string justificativa = "QUEBRA NA SEQUENCIA DE NUMERACAO EM FUNCAO DE PROBLEMAS TECNICOS";

                //Filial, serie da NFCE, numero inicial, numero final, justificativa, versão json, ambiente
                if (Parametros != null)
                {
                    // Passes the note number as both the start and the end of the range, so
                    // exactly one number is voided; for note 1234 the range is 1234 to 1234.
                    inutilizaNFCe.FromImpressaoNFCe(nota.Filial, nota.Serie_Nf, nota.Nf_numero, nota.Nf_numero, justificativa,
                        Parametros.VersaoLayoutJsonNfce,
                        Convert.ToInt16(Parametros.Identificaambientenfce));
                }

                // Replaces the payload fields on the note, as the cancellation does, so later log
                // entries carry the inutilization JSON.
                nota.StrJson = inutilizaNFCe.StrJson;
                nota.StrJsonRetorn = inutilizaNFCe.StrJsonRetorn;

                // Logged before the request is sent.
                LogDto = new DTO.LogDTO
                {
                    XMLProcedureGravar = "LX_AGENDAMENTO_INUTILIZACAO_NFCE_SEFAZ",
                    ERRMSG = "",
                    MSG_Retorno = "Inutilização da NFC-e agendado: " + Environment.NewLine + "ARQUIVO RETORNO: " + Environment.NewLine + nota.StrJsonRetorn,
                    ChaveNFe = "",
                    Codigo_filial = nota.Codigo_filial,
                    NFNumero = nota.Nf_numero,
                    SerieNF = nota.Serie_Nf,
                    COD_LAYOUT = "9990",
                    GuidVendaSAT = ""
                };

                LogRepositorio.GravarLog(LogDto);

                var urlEnvio = string.IsNullOrEmpty(nota.Url_Envio) ? Parametros.UrlEnvio : nota.Url_Envio;

                // Sends the request to the note's URL, or to the configured one when the note has
                // none.
                var retornoNfCe = inutilizaNFCe.Inutiliza(urlEnvio);
                // The status of the inutilization response becomes the note's last consulted
                // status and is saved through AtualizaEdiArquivo.
                nota.Ult_Status_Ret_Consulta = retornoNfCe.cStat;

                NotasRepositorio.AtualizaEdiArquivo(nota);

                return retornoNfCe;
            }
            return null;
        }

        /// <summary>
        /// Trata status da NFC-E.
        /// </summary>
        /// <param name="nota">Dados da nota.</param>
        /// <param name="retornoNfCe">Retorno da consulta da NFC-E.</param>
        private static void ReprocessarNfce(NotaDTO nota, RetornoNFCe retornoNfCe)
        {
            // Needs both the note and the query result; a null result means nothing was sent, so
            // no status is changed.
            if (nota == null)
                return;

            if (retornoNfCe == null)
                return;

            // Filled with "cStat - xMotivo" in each rejection path; for example, cStat "123" and
            // xMotivo "Motivo" give "123 - Motivo".
            string msgFoxpro;

            // The action code on the note selects the block: "R", "A", "C" or "I" are tested in
            // turn, trimming the value each time. A null Lj_lx_id_acao_pdv throws here, and the
            // exception is caught and logged by TratarRetornosParaNfce. Under "R" the note is
            // marked rejected without looking at the query's Autorizacao.
            if (nota.Lj_lx_id_acao_pdv.Trim() == Rejeicao)
            {
                NotasRepositorio.AtualizarStatusRejeicao(nota);
                msgFoxpro = $"{retornoNfCe.cStat} - {retornoNfCe.xMotivo}";

                // Unlike the rejection inside the "A" block, this entry embeds the request JSON
                // (StrJson) rather than the response.
                LogDto = new DTO.LogDTO {
                    XMLProcedureGravar = "LX_RECEBIMENTO_REJEICAO_NFCE_SEFAZ",
                    ERRMSG = msgFoxpro,
                    MSG_Retorno = $"Falha ao tentar atualizar status da NFC-e / CF-e S@T{msgFoxpro}" + Environment.NewLine +
                        $"ARQUIVO JSON GERADO COM SUCESSO. " + Environment.NewLine + nota.StrJson,
                    ChaveNFe = "",
                    Codigo_filial = nota.Codigo_filial,
                    NFNumero = nota.Nf_numero,
                    SerieNF = nota.Serie_Nf,
                    COD_LAYOUT = "9990",
                    GuidVendaSAT = ""
                };

                LogRepositorio.GravarLog(LogDto);
            }

            // Under action "A", the query's Autorizacao field decides the outcome.
            if (nota.Lj_lx_id_acao_pdv.Trim() == Aprovacao)
            {
                #region Autorizacao
                // This message goes to the console and the success log before the switch,
                // whichever case follows.
                var msg = $"Retorno da nota {retornoNfCe.Autorizacao}" + $"Status: {retornoNfCe.cStat} Motivo: {retornoNfCe.xMotivo}";

                Console.WriteLine(msg);
                LogUtil.GravarLogSucesso("ReprocessaNfce", msg);

                // Autorizacao is trimmed before matching. "A" records the authorization, "R"
                // records a rejection, and "CPC" records a cancellation and then runs the
                // cancel-invoice step; any other value is only logged.
                switch (retornoNfCe.Autorizacao.Trim())
                {
                    case Aprovacao:
                        // The whole response is passed to the repository, and the log entry takes
                        // chNFe from it, or "" when it is null. This is the only entry in the
                        // class that sets ChaveNFe.
                        NotasRepositorio.AtualizarStatusAutorizacao(nota, retornoNfCe);
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_RECEBIMENTO_PROTOCOLO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Danfe NFC-e Gerado e Validado: {Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = retornoNfCe.chNFe??"",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);

                        break;
                    case Rejeicao:
                        // This is the same rejection update as action "R", but here the entry
                        // embeds the response text instead of the request.
                        NotasRepositorio.AtualizarStatusRejeicao(nota);
                        msgFoxpro = $"{retornoNfCe.cStat} - {retornoNfCe.xMotivo}";

                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_RECEBIMENTO_REJEICAO_NFCE_SEFAZ",
                            ERRMSG = msgFoxpro,
                            MSG_Retorno = $"Falha ao tentar atualizar status da NFC-e / CF-e S@T{msgFoxpro}" + Environment.NewLine +
                                          $"ARQUIVO JSON GERADO COM SUCESSO. " + Environment.NewLine + nota.StrJsonRetorn,
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);

                        break;
                    case CancelarEmitirProximaContingencia:
                        // The cancel-invoice procedure runs only if the cancellation status update
                        // returns true. It receives the note's last status as read back from the
                        // repository, and only then is the log written.
                        if (NotasRepositorio.AtualizarStatusCancelamento(nota, retornoNfCe))
                        {
                            NotasRepositorio.ExecLxCancelInvoice(NotasRepositorio.ConsultaUltimoStatusNota(nota));
                            msgFoxpro = $"{retornoNfCe.cStat} - {retornoNfCe.xMotivo}";
                            LogDto = new DTO.LogDTO {
                                XMLProcedureGravar = "LX_RECEBIMENTO_PROTOCOLO_NFCE_SEFAZ",
                                ERRMSG = "",
                                MSG_Retorno = $"Recebido um retorno não previsto para a nota. Retorno inesperado: {msgFoxpro}{Environment.NewLine}" +
                                    $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                    $"{nota.StrJsonRetorn}",
                                ChaveNFe = "",
                                Codigo_filial = nota.Codigo_filial,
                                NFNumero = nota.Nf_numero,
                                SerieNF = nota.Serie_Nf,
                                COD_LAYOUT = "9990",
                                GuidVendaSAT = ""
                            };
                            LogRepositorio.GravarLog(LogDto);
                        }

                        break;
                    default:
                        // Any other Autorizacao value is logged with the same text as an approval,
                        // but the note's status is not updated.
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_RECEBIMENTO_PROTOCOLO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Danfe NFC-e Gerado e Validado: {Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);
                        break;
                }

                #endregion
            }

            // Under action "C", the query result decides whether to send a cancellation now or to
            // record the outcome of one already sent.
            if (nota.Lj_lx_id_acao_pdv.Trim() == Cancelamento)
            {
                #region Cancelamento
                // This branch, number and series text is reused in every log message of this
                // block.
                var msg = $"Filial: {nota.Filial}NFC-e: {nota.Nf_numero} Serie: {nota.Serie_Nf}";

                // A cStat of "100" or "150" (trimmed first) sends the cancellation and returns;
                // any other value falls through to the CancInut switch.
                if (retornoNfCe.cStat.Trim() == "100" || retornoNfCe.cStat.Trim() == "150")
                {
                    // Se a NFC-e estiver autorizada, envia o cancelamento
                    if (CancelarNfCe(nota) != null)
                    {
                        // When the cancellation was sent, this entry replaces the one CancelarNfCe
                        // wrote and adds the branch, number and series text.
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_AGENDAMENTO_CANCELAMENTO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Cancelamento da NFC-e agendado: {msg}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                    }

                    LogRepositorio.GravarLog(LogDto);
                    LogUtil.GravarLogSucesso("ReprocessaNfce", msg);

                    // Returning here keeps the CancInut switch below from reading the same query
                    // result.
                    return;
                }

                // With any other cStat, CancInut gives the outcome: "A" records the cancellation,
                // "R" records its rejection, and anything else is logged as scheduled.
                switch (retornoNfCe.CancInut.Trim())
                {
                    case Aprovacao:

                        // As with "CPC", the cancel-invoice procedure and the log run only after a
                        // successful status update; when it returns false, nothing is logged.
                        if (NotasRepositorio.AtualizarStatusCancelamento(nota, retornoNfCe))
                        {
                            NotasRepositorio.ExecLxCancelInvoice(NotasRepositorio.ConsultaUltimoStatusNota(nota));

                            LogDto = new DTO.LogDTO {
                                XMLProcedureGravar = "LX_PROTOCOLO_CANCELAMENTO_NFCE_SEFAZ",
                                ERRMSG = "",
                                MSG_Retorno = $"Cancelamento da NFC-e: {msg}{Environment.NewLine}" +
                                    $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                    $"{nota.StrJsonRetorn}",
                                ChaveNFe = "",
                                Codigo_filial = nota.Codigo_filial,
                                NFNumero = nota.Nf_numero,
                                SerieNF = nota.Serie_Nf,
                                COD_LAYOUT = "9990",
                                GuidVendaSAT = ""
                            };
                            LogRepositorio.GravarLog(LogDto);

                            LogUtil.GravarLogSucesso("ReprocessaNfce", msg);
                        }
                        break;

                    case Rejeicao:
                        // Marks the cancellation as rejected, then writes both the database log
                        // and the success log line.
                        NotasRepositorio.AtualizarStatusRejeicaoCanc(nota);
                        msgFoxpro = $"{retornoNfCe.cStat} - {retornoNfCe.xMotivo}";

                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_REJEICAO_CANCELAMENTO_NFCE_SEFAZ",
                            ERRMSG = msgFoxpro,
                            MSG_Retorno = $"Falha no cancelamento da NFC-e: {msg}{Environment.NewLine}" +
                                $"{msgFoxpro}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };

                        LogRepositorio.GravarLog(LogDto);
                        LogUtil.GravarLogSucesso("ReprocessaNfce", msg);
                        break;
                    default:
                        // Logged as scheduled, with no request sent and no status changed.
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_AGENDAMENTO_CANCELAMENTO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Cancelamento da NFC-e agendado: {msg}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);
                        break;
                }
                #endregion
            }

            // Under action "I", the inutilization is sent only when cStat is neither 100 nor 150
            // and CancInut is empty.
            if (nota.Lj_lx_id_acao_pdv.Trim() == Inutilizacao)
            {
                var msg = $"Retorno da nota {retornoNfCe.Autorizacao}" + $"Status: {retornoNfCe.cStat} Motivo: {retornoNfCe.xMotivo}";
                // For example, cStat "217" with CancInut "" sends the inutilization and returns,
                // while cStat "100" with CancInut "" skips the send and falls to the default case,
                // which only logs.
                if (retornoNfCe.cStat.Trim() != "100" && retornoNfCe.cStat.Trim() != "150" && retornoNfCe.CancInut.Trim() == "")
                {
                    if (InutilizarNfce(nota) != null)
                    {
                        // When the request was sent, this entry replaces the one InutilizarNfce
                        // wrote and adds the query's status and reason.
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_AGENDAMENTO_INUTILIZACAO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Inutilização da NFC-e agendado: {msg}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                    }

                    LogRepositorio.GravarLog(LogDto);
                    LogUtil.GravarLogSucesso("ReprocessaNfce", msg);

                    // Returning keeps the switch below from reading the same result.
                    return;
                }

                // Otherwise, CancInut "A" records the inutilization, "R" records its rejection,
                // and any other value is only logged as scheduled.
                switch (retornoNfCe.CancInut.Trim())
                {
                    case Aprovacao:
                        // The cancel-invoice procedure also runs here, but only after
                        // AtualizarStatusInutilizacao returns true.
                        if (NotasRepositorio.AtualizarStatusInutilizacao(nota, retornoNfCe))
                        {
                            NotasRepositorio.ExecLxCancelInvoice(NotasRepositorio.ConsultaUltimoStatusNota(nota));

                            LogDto = new DTO.LogDTO {
                                XMLProcedureGravar = "LX_PROTOCOLO_INUTILIZACAO_NFCE_SEFAZ",
                                ERRMSG = "",
                                MSG_Retorno = $"Inutilização da NFC-e: {msg}{Environment.NewLine}" +
                                    $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                    $"{nota.StrJsonRetorn}",
                                ChaveNFe = "",
                                Codigo_filial = nota.Codigo_filial,
                                NFNumero = nota.Nf_numero,
                                SerieNF = nota.Serie_Nf,
                                COD_LAYOUT = "9990",
                                GuidVendaSAT = ""
                            };
                            LogRepositorio.GravarLog(LogDto);
                            LogUtil.GravarLogSucesso("ReprocessaNfce", msg);
                        }
                        break;

                    case Rejeicao:
                        // The rejection update and both log writes run without any check of the
                        // repository result.
                        NotasRepositorio.AtualizarStatusRejeicaoInut(nota);
                        msgFoxpro = $"{retornoNfCe.cStat} - {retornoNfCe.xMotivo}";

                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_REJEICAO_INUTILIZACAO_NFCE_SEFAZ",
                            ERRMSG = msgFoxpro,
                            MSG_Retorno = $"Falha ao tentar inutilizar a NFC-e / CF-e S@T: {msg}{Environment.NewLine}" +
                                $"{msgFoxpro}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990", 
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);
                        LogUtil.GravarLogSucesso("ReprocessaNfce", msg);
                        break;

                    default:
                        // Logged as scheduled; nothing is sent and no status changes.
                        LogDto = new DTO.LogDTO {
                            XMLProcedureGravar = "LX_AGENDAMENTO_INUTILIZACAO_NFCE_SEFAZ",
                            ERRMSG = "",
                            MSG_Retorno = $"Inutilização da NFC-e agendado: {msg}{Environment.NewLine}" +
                                $"ARQUIVO RETORNO: {Environment.NewLine}" +
                                $"{nota.StrJsonRetorn}",
                            ChaveNFe = "",
                            Codigo_filial = nota.Codigo_filial,
                            NFNumero = nota.Nf_numero,
                            SerieNF = nota.Serie_Nf,
                            COD_LAYOUT = "9990",
                            GuidVendaSAT = ""
                        };
                        LogRepositorio.GravarLog(LogDto);
                        break;
                }
            }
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
