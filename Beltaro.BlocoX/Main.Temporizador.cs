/*
 * Runs a state machine for Bloco X files on a System.Timers timer. Each OnTimedEvent tick either
 * picks a pending file or advances the current one by its SITUACAO stage: 0–1 generate, 2 sign, 3
 * transmit, 4 consult, and 5 and 6 hold a settled return. It then handles the SEFAZ return and may
 * switch to another pending file. When ETipo is 1 or 2, fixed waits from Aguardar replace the
 * stage work, and EmulaAtualizaSituacaoArquivo writes simulated outcomes straight to
 * LJ_BLOCOX_CONTROLE_GERA_XML. ObterContextoOperacao chooses Normal or one of two recovery
 * contexts, based on m_strInfo or a hex-encoded file next to the log. State carries between ticks
 * in shared fields (m_objArquivoAtual, the two execution counters, aTimer and the reentrancy
 * flag), and ListMessage collects text for the ECF or WMS interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using Beltaro.BlocoX.Transmissao.PriviNia;
using Dapper;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Timers;
using System.Threading;
using System.IO;
using System.Data.SqlClient;
using Beltaro.BlocoX.Models;
using System.Runtime.CompilerServices;

namespace Beltaro.BlocoX
{
    public partial class Main
    {
        /* ###################################### MÉTODOS ###################################### */

        /* >>>> INTERFACE PARA ECF OU WMS <<<<<< */
        private void ObterContextoOperacao(bool CriarPendencias)
        {
            string path_arq_RECU;
            // Stays false unless the caller's info string or a valid recovery file below turns
            // recovery on, so Normal is the default context.
            bool Recuperandose = false;

            // An empty m_strInfo skips the comparison entirely.
            if (m_strInfo.Length > 0)
            {
                string str_obj_fugir;
                int iObjFugir = 1;
                // The loop multiplies 1 through 9 (nine factorial) and wraps the product between a
                // prefix and a suffix. An exact match of m_strInfo with that string turns recovery
                // on and skips the file check below.
                for (int i = 1; i < 10; i++)
                {
                    iObjFugir = iObjFugir * i;
                }
                str_obj_fugir = iObjFugir.ToString();
                str_obj_fugir = "CX" + str_obj_fugir + "OP";

                Recuperandose = m_strInfo == str_obj_fugir;
            }

            try
            {
                // PathArq is concatenated directly, so it must already end with a directory
                // separator for the file to be found next to the log.
                path_arq_RECU = m_objLog.PathArq + @"BXCO.DAT";
                // The file is read only when the info string has not already turned recovery on. A
                // missing file leaves the context Normal.
                if (File.Exists(path_arq_RECU) && !Recuperandose)
                {
                    string stringInfo;
                    stringInfo = File.ReadAllText(path_arq_RECU);
                    // The content must be exactly 60 characters, meaning 30 two-digit hex pairs
                    // that decode to 30 characters. Any other length, including one extra trailing
                    // newline, is ignored.
                    if (stringInfo.Length == 60)
                    {
                        string chave = "CHAVE_RECUPERACAO_PLACEHOLDER0";
                        char[] mascara;
                        char[] textoEncriptPCodigo = new char[30];
                        char[] palavraPCodigo = new char[30];
                        int textoEncriptPTamanho;
                        string cTextoConvertido;
                        string cPalavraPasso = "";

                        mascara = chave.ToCharArray();

                        // Every key character is shifted down by one before use. The XOR loop
                        // below reads 30 of them, so the key must hold at least 30 characters.
                        textoEncriptPTamanho = mascara.Count();
                        for (int ind = 0; ind < textoEncriptPTamanho; ind++)
                        {
                            // Character arithmetic - by decrementing 1 value from each one character in the masking variable.
                            mascara[ind] = (char)(mascara[ind] - 1);
                        }

                        for (int I = 0; I < 30; I++)
                        {
                            cTextoConvertido = stringInfo.Substring(I * 2, 2);
                            textoEncriptPCodigo[I] = (char)(Convert.ToInt16(cTextoConvertido, 16));
                        }

                        // XOR with the shifted key recovers the plain text, because applying the
                        // same mask twice restores the original character.
                        for (int I = 0; I < 30; I++)
                        {
                            //XOR operator - each character of the masked variable and each character of the encrypted string.
                            palavraPCodigo[I] = (char)(textoEncriptPCodigo[I] ^ mascara[I]);
                        }

                        foreach (char c in palavraPCodigo)
                        {
                            cPalavraPasso += c.ToString();
                        }

                        // The decoded layout is 8 characters of start date, 14 of CNPJ and 8 of
                        // end date. Each date is written as a four-digit year, a two-digit month
                        // and a two-digit day.
                        string cDI = cPalavraPasso.Substring(0, 8);
                        string cCNPJ = cPalavraPasso.Substring(8, 14);
                        string cDF = cPalavraPasso.Substring(22, 8);
                        // Recovery applies only when the decoded CNPJ matches the server parameter
                        // exactly.
                        if (cCNPJ == m_objParamSvrBXdto.Cnpj)
                        {
                            DateTime dataIni = new DateTime(Convert.ToInt32(cDI.Substring(0, 4)), Convert.ToInt32(cDI.Substring(4, 2)), Convert.ToInt32(cDI.Substring(6, 2)));
                            DateTime dataFim = new DateTime(Convert.ToInt32(cDF.Substring(0, 4)), Convert.ToInt32(cDF.Substring(4, 2)), Convert.ToInt32(cDF.Substring(6, 2)));
                            DateTime dataHoje = DateTime.Now;

                            // Adding one day moves the end bound to the following midnight, so the
                            // whole final day is inside the window. The start date counts from its
                            // own midnight.
                            dataFim = dataFim.AddDays(1.0);

                            // Both bounds must hold. An invalid month or day throws in the
                            // DateTime constructor, and the catch leaves recovery off.
                            if (dataHoje >= dataIni)
                            {
                                if (dataHoje < dataFim)
                                {
                                    Recuperandose = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // CriarPendencias only chooses between the two recovery contexts and has no effect on
            // Normal.
            if (Recuperandose)
            {
                if (CriarPendencias)
                {
                    m_ContextoOperacao = eContextoOperacao.Recuperacao2;
                }
                else
                {
                    m_ContextoOperacao = eContextoOperacao.Recuperacao1;
                }
            }
            else
            {
                m_ContextoOperacao = eContextoOperacao.Normal;
            }
        }
        /* <<<<<< INTERFACE PARA ECF OU WMS >>>>>> */

        /* ### Gerenciamento da LISTA para INTERFACE COM ECF OU WMS ### */
        private void ListMessage(string msg)
        {
            // An empty list is replaced by a new one holding msg rather than appended to. Any
            // other reference to the old empty list therefore does not see the message. msgList
            // must be non-null, because Count() is called on it.
            if (msgList.Count() == 0)
            {
                msgList = new List<string> { msg };
            }
            else
            {
                msgList.Add(msg);
            }
        }

        /* ### Utilizadas nas versões de CARGA e EMULAÇÃO DO NETWORK ### */
        private int EmulaAtualizaSituacaoArquivo()
        {
            int nRetorno = 0;
            int nSituacao;
            string cMsg = "";
            string cSQL;
            // recibo holds SQL text, either the literal NULL or an already-quoted string, because
            // it is spliced into the UPDATE without quotes.
            string recibo = "NULL";

            try
            {
                GetTable oDados = new GetTable(_dadosAcesso);

                // Stages 0 to 3 just move forward one step and return 0. Only the step that
                // reaches 4 gets a message and a simulated receipt. Example: SITUACAO 3 becomes 4,
                // and ID_BLOCOX 7 yields the receipt 'SCRECIBO0007'. Earlier steps write an empty
                // message and a NULL receipt.
                if (m_objArquivoAtual.SITUACAO < 4)
                {
                    //GERAR, ASSINAR e TRANSMITIR --> ÉXITO
                    nRetorno = 0;
                    nSituacao = (m_objArquivoAtual.SITUACAO + 1);
                    if (nSituacao == 4)
                    {
                        cMsg = "Aguardando processamento.";
                        recibo = "'SCRECIBO" + m_objArquivoAtual.ID_BLOCOX.ToString("0000") + "'";
                    }
                }
                else
                {
                    //CONSULTE NO SITE DA FAZENDA STATUS 4
                    nRetorno = ((ECodigoRetorno < 0) ? (-1 * ECodigoRetorno) : (ECodigoRetorno));
                    // The outcome is the absolute value of ECodigoRetorno, so -2 and 2 both
                    // simulate a rejection. Outcomes 1 and 2, and any other nonzero value, set
                    // ECodigoRetorno to 1, so the next file consulted in stage 4 simulates
                    // acceptance. Outcome 0 keeps the file waiting in stage 4.
                    switch (nRetorno)
                    {
                        case 0:
                            cMsg = "Aguardando processamento.";
                            recibo = "'SCRECIBO" + m_objArquivoAtual.ID_BLOCOX.ToString("0000") + "'";
                            nSituacao = 4;
                            break;

                        case 1:
                            cMsg = "Aceito.";
                            nSituacao = 6;
                            recibo = "'SCRECIBO" + m_objArquivoAtual.ID_BLOCOX.ToString("0000") + "'";
                            ECodigoRetorno = 1;
                            ListMessage("Arquivo com Informações da Redução Z do PAF-ECF transmitido com sucesso.");
                            break;

                        case 2:
                            cMsg = "Rejeitado por erro proposital de emulação.";
                            nSituacao = 5;
                            recibo = "'SCRECIBO" + m_objArquivoAtual.ID_BLOCOX.ToString("0000") + "'";
                            ECodigoRetorno = 1;
                            ListMessage("HÁ 1 ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF PENDENTES DE TRANSMISSÃO AO FISCO. O CONTRIBUINTE PODE TRANSMITIR OS ARQUIVOS PELO MENU FISCAL POR MEIO DO COMANDO ‘TRANSMITIR ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF’.");
                            break;

                        // Unlike outcome 2, this rejection stores a NULL receipt.
                        default:
                            cMsg = "Rejeitado por erro de retorno.";
                            nSituacao = 5;
                            ECodigoRetorno = 1;
                            ListMessage("HÁ 1 ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF PENDENTES DE TRANSMISSÃO AO FISCO. O CONTRIBUINTE PODE TRANSMITIR OS ARQUIVOS PELO MENU FISCAL POR MEIO DO COMANDO ‘TRANSMITIR ARQUIVOS COM INFORMAÇÕES DA REDUÇÃO Z DO PAF-ECF’.");
                            break;
                    }
                }

                // Only the filial code is escaped, by doubling its quotes. The message texts are
                // the fixed literals above, and the numeric parts come from integer ToString
                // calls.
                cSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                        "SET SITUACAO = " + nSituacao.ToString() + ", " +
                        "    COD_RET_SEFAZ = " + nRetorno.ToString() + ", " +
                        "    MSG_RET_SEFAZ = '" + cMsg + "', " +
                        "    RECIBO = " + recibo + " " +
                        "WHERE ID_BLOCOX = " + m_objArquivoAtual.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + (_dadosAcesso.strCodigoFilial ?? "").Replace("'", "''") + "'";
                oDados.LoadUpdate(cSQL,-1);
                // The in-memory stage changes only after the database write has returned. If
                // LoadUpdate throws, the catch runs and both copies keep the old stage.
                m_objArquivoAtual.SITUACAO = nSituacao;
                AtualizarPendencia(m_objArquivoAtual);
            }
            catch (Exception e)
            {
                // A failure is logged and queued for the interface, but the nRetorno already
                // computed is still returned.
                cMsg = "Erro atualizar situação de arquivo. " + e.Message;
                m_objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.ControlarArquivosErro, cMsg, m_objArquivoAtual.ID_BLOCOX);
                ListMessage(cMsg);
            }

            return nRetorno;
        }

        /// <summary>Método apenas pra facilitar um sleep programado.</summary>
        private void Aguardar(int Segundos)
        {
            Int64 stpA;
            Int64 stpB;
            // Ticks are 100 ns units, so dividing by 10,000,000 truncates to whole seconds.
            // Because both readings are truncated, the real wait lies between Segundos minus one
            // and Segundos seconds. For example, starting at 5.9 s with Segundos 1 returns at 6.0
            // s.
            stpA = System.DateTime.Now.Ticks / 10000000;
            // This spins the calling thread for the whole wait. A value of zero or less returns
            // after a single reading.
            do
            {
                stpB = System.DateTime.Now.Ticks / 10000000;
            } while (!((stpB - stpA) >= Segundos));
        }

        /// <summary>
        /// Evento de timer que responde a cada Timer que aciona este processo
        /// Ele chama diferentes operações dependendo da situação do arquivo
        /// Atua pra processar o arquivo desde sua criação até o envio e consulta do arquivo
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            int codigoRetorno = 0;
            // Set by the stages whose SEFAZ return must be handled after the switch. Stages 0 to 2
            // and unknown stages leave it false.
            bool blnVerificarStatusArq = false;
            // Selects which kind of pending file to switch to after the return is handled. Nenhum
            // means stay on the current file.
            eTipoPendencia TipoPendencia = eTipoPendencia.Nenhum;

            // INTERFACE COM ECF - Controle de arquivos pendentes.
            if ((!blnExecutandoEventoTimer) && (m_blnPodeProcTimer))
            {
                // The flag and the disabled timer together stop a second Elapsed event from
                // running this body while one is in progress, because System.Timers raises Elapsed
                // on thread-pool threads. Both are restored after the try block.
                blnExecutandoEventoTimer = true;     //Proteção
                aTimer.Enabled = false;              //Paraliza o temporizador

                try
                {
                    // Ticks are counted, and a stage runs only when the count reaches
                    // lngExecutarTimer. Stages 0 to 4, a nonzero return and a newly found file
                    // reset the count to 0. With a target of 1, the next tick increments the count
                    // to 1 and acts again.
                    lngExecucoesTimer += 1;

                    /* ############################ Ciclos: verificaPendencias ###################################### */
                    if (!VerificarInterrupcao())
                    {
                        if (m_objArquivoAtual != null)
                        {
                            /* === Existe arquivo pendente. === */
                            int nIdBlocoX = m_objArquivoAtual.ID_BLOCOX;

                            // An EM file takes the stock-processing lock once and keeps the lock
                            // flag set. An RZ file arriving while the flag is set releases the
                            // lock, but the flag itself is cleared only in stage 4.
                            if (m_objArquivoAtual.TIPO_ARQUIVO == "EM" && !this.ProcessoEstoqueBloqueado)
                            {
                                this.ProcessoEstoqueBloqueado = bloqueio.BloquearProcessamentoEstoque();
                            }

                            if (this.ProcessoEstoqueBloqueado && m_objArquivoAtual.TIPO_ARQUIVO == "RZ")
                            {
                                bloqueio.DesbloquearProcessamentoEstoque();
                            }

                            m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX" + nIdBlocoX, nIdBlocoX);

                            // Until the threshold is reached, the tick only logs and waits for the
                            // next one.
                            if (lngExecucoesTimer >= lngExecutarTimer)
                            {
                                switch (m_objArquivoAtual.SITUACAO)
                                {
                                    case 0:
                                    case 1:
                                        /* ####################### ETAPA: GERAR (SITUACAO='0' ou '1'): ####################### */
                                        m_AcaoAtual = eAcaoAtual.GerandoArquivo;
                                        // Stages 0 to 2 test m_ETipo against ACBrLib to decide
                                        // whether to wait instead of working. Generation waits
                                        // longer for non-RZ files.
                                        if (m_ETipo == EnumTipoExecucao.ACBrLib)
                                        {
                                            if (m_objArquivoAtual.TIPO_ARQUIVO == "RZ")
                                            {
                                                Aguardar(5);
                                            }
                                            else
                                            {
                                                Aguardar(10);
                                            }
                                        }
                                        else
                                        {
                                            // SITUACAO is not changed here. The next tick reads
                                            // whatever stage the file now holds.
                                            GerarUmArquivoInterno(m_objArquivoAtual, null);
                                        }
                                        lngExecucoesTimer = 0;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);

                                        break;

                                    case 2:
                                        /* ####################### ETAPA: ASSINAR (SITUACAO='2'): ######################## */
                                        m_AcaoAtual = eAcaoAtual.AssinandoArquivo;
                                        if (m_ETipo == EnumTipoExecucao.ACBrLib)
                                        {
                                            Aguardar(1);
                                        }
                                        else
                                        {
                                            AssinarUmXML(m_objArquivoAtual, this._dadosAcesso);
                                        }
                                        lngExecucoesTimer = 0;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);

                                        break;

                                    case 3:
                                        /* ####################### ETAPA: TRANSM (SITUACAO='3'): ######################## */
                                        m_AcaoAtual = eAcaoAtual.TransmitindoArquivo;
                                        // Any ETipo other than 0 that is below 3 only waits here.
                                        // ETipo 0, or 3 and above, transmits for real.
                                        if ((ETipo != 0) && (ETipo < 3))
                                        {
                                            if (m_objArquivoAtual.TIPO_ARQUIVO == "RZ")
                                            {
                                                Aguardar(2);
                                            }
                                            else
                                            {
                                                Aguardar(10);
                                            }
                                        }
                                        else
                                        {
                                            // The interval is reset only after a successful
                                            // transmission. Either way, the return is checked
                                            // next, and the switch target becomes a file awaiting
                                            // consultation.
                                            if (TransmitirUmXML(m_objArquivoAtual))
                                            {
                                                aTimer.Interval = m_IntervaloSegundos * 1000;
                                            }
                                            blnVerificarStatusArq = true;
                                            TipoPendencia = eTipoPendencia.Consultar;
                                        }
                                        lngExecucoesTimer = 0;
                                        lngExecutarTimer = 1;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);

                                        break;

                                    case 4:
                                        /* ####################### ETAPA: AUTORIZAÇÃO (SITUACAO='4'): ######################## */
                                        m_AcaoAtual = eAcaoAtual.ConsultandoArquivo;

                                        // If the consultation interval since the last SEFAZ access
                                        // has not elapsed and switching is allowed, another file
                                        // awaiting consultation is sought instead of idling.
                                        if ((DateTime.Now < m_objArquivoAtual.MomentoUltAcessoSEFAZ.AddSeconds(m_IntervaloConsulta)) && m_objArquivoAtual.PermiteTrocarArquivo)
                                        {
                                            ObterPendencia(eTipoPendencia.Consultar);
                                        }

                                        // Consultation happens only after m_IntervaloConsulta
                                        // seconds have passed since MomentoUltAcessoSEFAZ. For
                                        // example, with an interval of 60 and a last access 45 s
                                        // ago, the stage only resets the counters and waits.
                                        if (DateTime.Now >= m_objArquivoAtual.MomentoUltAcessoSEFAZ.AddSeconds(m_IntervaloConsulta))
                                        {
                                            if ((ETipo != 0) && (ETipo < 3))
                                            {
                                                Aguardar(2);
                                            }
                                            else
                                            {
                                                ConsultarUmXML(m_objArquivoAtual);

                                                AtualizarStatusArquivoJaTransmitido(m_objArquivoAtual);

                                                blnVerificarStatusArq = true;
                                                TipoPendencia = eTipoPendencia.AntesConsultar;
                                            }
                                        }

                                        // Stage 4 always restores the base interval, converting
                                        // seconds to milliseconds, and clears the stock-lock flag.
                                        aTimer.Interval = m_IntervaloSegundos * 1000;
                                        this.ProcessoEstoqueBloqueado = false;

                                        lngExecucoesTimer = 0;
                                        lngExecutarTimer = 1;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);

                                        break;

                                    // Stages 5 and 6 only recheck the SEFAZ return. TipoPendencia
                                    // stays Nenhum, so no switch to another file follows, and the
                                    // counters are left as they were.
                                    case 5:
                                        aTimer.Interval = m_IntervaloSegundos * 1000;
                                        blnVerificarStatusArq = true;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);
                                        break;

                                    case 6:
                                        aTimer.Interval = m_IntervaloSegundos * 1000;
                                        blnVerificarStatusArq = true;
                                        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Processando arquivo de blocoX, ação atual " + m_AcaoAtual, 0);
                                        break;

                                    default:
                                        // Unknown stages only restore the base interval and skip
                                        // return handling.
                                        aTimer.Interval = m_IntervaloSegundos * 1000;
                                        break;
                                }

                                /* ####################### ETAPA: TRATAR RETORNO SEFAZ (SITUACAO >= '4'): ####################### */
                                if ((ETipo != 0) && (ETipo < 3))
                                {
                                    // In emulation, the simulated update replaces all of the
                                    // return handling below, including the counter reset on a
                                    // nonzero code.
                                    codigoRetorno = EmulaAtualizaSituacaoArquivo();
                                }
                                else
                                {
                                    if (blnVerificarStatusArq)
                                    {
                                        // A nonzero code clears the file's pending entry before
                                        // any switch is attempted.
                                        codigoRetorno = TratarRetornoSEFAZ(m_objArquivoAtual);
                                        if (codigoRetorno != 0)
                                        {
                                            LimparPendencia(m_objArquivoAtual);
                                        }

                                        if ((m_objArquivoAtual != null) && (TipoPendencia != eTipoPendencia.Nenhum) && m_objArquivoAtual.PermiteTrocarArquivo)
                                        {
                                            // The switch is tried first with the chosen kind and
                                            // then with the earlier kind. Consultar falls back to
                                            // AntesConsultar, and AntesConsultar falls back to
                                            // AntesTransmitir.
                                            if (!ObterPendencia(TipoPendencia))
                                            {
                                                ObterPendencia(((TipoPendencia == eTipoPendencia.Consultar) ? (eTipoPendencia.AntesConsultar) : (eTipoPendencia.AntesTransmitir)));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        codigoRetorno = 0;
                                    }

                                    // A nonzero code ends work on this file. The counters are set
                                    // so the next tick acts, a context narrowed to RZ or EM files
                                    // widens back to all types, and the action returns to StandBy.
                                    if (codigoRetorno != 0)
                                    {
                                        lngExecucoesTimer = 0;
                                        lngExecutarTimer = 1;
                                        if ((m_ContextoProc == eTipoArquivo.EspecificoRZ) || (m_ContextoProc == eTipoArquivo.EspecificoEM))
                                        {
                                            m_ContextoProc = eTipoArquivo.Todos;
                                        }
                                        aTimer.Interval = m_IntervaloSegundos * 1000;
                                        m_AcaoAtual = eAcaoAtual.StandBy;
                                    }
                                }
                                /* FIM: Ciclo de Eventos ################################## */
                            }
                        }
                        else
                        {
                            /* === NÃO Existe arquivo pendente. === */
                            m_AcaoAtual = eAcaoAtual.VerificandoPendencias;
                            
                            // Files already loaded in m_lstArquivo are used first. The database is
                            // queried only when that list is empty and m_IntervaloMinVerificaBD
                            // minutes have passed since the last check.
                            if (m_lstArquivo.Count > 0)
                            {
                                ObterPendencia(eTipoPendencia.Todas);
                            }
                            else
                            {
                                if (DateTime.Now >= m_DataHoraUltVerPendencias.AddMinutes(m_IntervaloMinVerificaBD))
                                {
                                    VerificarPendencias(false, m_ContextoArq, true);
                                }
                            }

                            // When a file was found, a count of 0 and a target of 1 let the very
                            // next tick start its stage. Otherwise the processing context widens
                            // back to all file types.
                            if (m_objArquivoAtual != null)
                            {
                                lngExecucoesTimer = 0;
                                lngExecutarTimer = 1;
                            }
                            else
                            {
                                m_ContextoProc = eTipoArquivo.Todos;
                            }

                            m_AcaoAtual = eAcaoAtual.StandBy;
                        }
                        /* FIM: verificaPendencias ############################################################################### */

                        m_blnPodeProcTimer = true;
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and processing is allowed again, so the next tick
                    // continues from whatever state the fields now hold.
                    m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.ControlarArquivosErro, ex.Message);
                    m_AcaoAtual = eAcaoAtual.StandBy;
                    m_blnPodeProcTimer = true;
                }

                // These lines sit outside the try block, so the guard is released and the timer
                // restarted even after an exception. When VerificarInterrupcao reports an
                // interruption, only this release happens and m_blnPodeProcTimer keeps its value.
                blnExecutandoEventoTimer = false;       //Liberado proteção
                aTimer.Enabled = true;                  //Reativa o temporizador
            }
        }
    }
}
