/*
 * Moves one BlocoX XML file through signing, transmission to SEFAZ, status queries and result
 * handling, and also writes and reads the BX.cfg settings file. Each step works on a
 * Md_BlocoXArquivo and advances its SITUACAO both in memory and in the LJ_BLOCOX_CONTROLE_GERA_XML
 * row. The XML text is kept in LJ_BLOCOX_XML and copied to disk by GravarUmXMLDisco.
 * GerarUmArquivoInterno runs generation and then AssinarUmXML, and on success sets
 * m_objArquivoAtual and rearms the timer. TransmitirUmXML and ConsultarUmXML pass objArqBX to
 * ServicoBlocoX and read the result back from it, and TratarRetornoSEFAZ turns that status into
 * SITUACAO, log entries and the next m_AcaoAtual. Gravar and Ler share one key-plus-value-per-line
 * format, which ObterConteudoCampo parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Beltaro.BlocoX.Transmissao.PriviNia;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using System.IO;
using System.Reflection;
using System.Data.SqlClient;
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using System.Data;
using Beltaro.BlocoX.Transmissao.PriviNia.Interfaces;
using Dapper;
using Beltaro.BlocoX.Models;
using Beltaro.BlocoX.Util;
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using System.Security.Cryptography.X509Certificates;

namespace Beltaro.BlocoX
{
    public partial class Main
    {
        private static List<string> msgList = new List<string>();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b; null is returned as is, and concatenating null into the query text leaves
        /// nothing between the quotes.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Assina o arquivo XML gerado pelo BlocoX
        /// </summary>
        private bool AssinarUmXML(Md_BlocoXArquivo objArquivo, DadosAcesso objDA)
        {
            // Returns true when the file is already signed (SITUACAO 3 or higher) or when signing
            // and the SITUACAO update commit; an exception rolls back the transaction, is logged,
            // sets SITUACAO to 5 and returns false.
            bool functionReturnValue = false;
            string strParteMensagem = "";
            string strOpDescricao = "Assinar arquivo XML"; 
            Log objLog = objDA.objLog;
            GetTable objTable = new GetTable(objDA);

            try
            {
                if (objArquivo.SITUACAO < 2)
                {
                    ListMessage("O arquivo XML não foi gerado.");
                }

                // SITUACAO 3 is what this method writes on success, so a file at 3 or above goes
                // straight to the else branch and returns true without touching the database.
                if (objArquivo.SITUACAO < 3)
                {
                    string strSql;

                    // In ACBrLib mode no XML is loaded or signed here; after Aguardar(1) only the
                    // transaction is opened, so the SITUACAO update below still runs inside it.
                    if (m_ETipo == EnumTipoExecucao.ACBrLib)
                    {
                        Aguardar(1);
                        objTable.BeginTran(true);
                    }
                    else
                    {
                        // The row is matched by ID_BLOCOX together with the branch code, the same
                        // key that every statement in this file uses on LJ_BLOCOX_XML and
                        // LJ_BLOCOX_CONTROLE_GERA_XML.
                        strSql = "SELECT XML_ARQUIVO FROM DBO.LJ_BLOCOX_XML WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(objDA.strCodigoFilial) + "'";
                        List<dynamic> objListaXML = objTable.LoadSelect(strSql, 180);
                        if (objListaXML.Count() == 0)
                        {
                            strParteMensagem = "Erro ao " + strOpDescricao + ". Dados não encontrados em LJ_BLOCOX_XML para ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + ".";
                            ListMessage(strParteMensagem);
                        }

                        X509Certificate2 cert;

                        // bUsaCertDb chooses the certificate source: either built from data stored
                        // for the branch in the database, or looked up by the configured subject
                        // through CertificadoDigital.BuscarCertificado.
                        if (bUsaCertDb)
                        {
                            cert = CertificadoDigitalUtil.ConstruirCertificadoDigital(_dadosAcesso.strCodigoFilial, _dadosAcesso.objCnx);

                            if (cert == null)
                            {
                                strParteMensagem = "Erro ao " + strOpDescricao + ". Não foram encontrados certificados no banco de dados. Por favor verifique ! = " + objArquivo.ID_BLOCOX.ToString() + ".";
                                ListMessage(strParteMensagem);
                            }
                        }
                        else
                        {
                            cert = CertificadoDigital.BuscarCertificado(m_objParamSvrBXdto.CertSubject);
                        }


                        objArquivo.objArqBX.CertificadoDigitalArquivo = null;
                        objArquivo.objArqBX.Certificado = cert;
                        objArquivo.objArqBX.XmlEnvio = objListaXML[0].XML_ARQUIVO;
                        // strSql is reused to hold the signed XML. It is copied back into XmlEnvio
                        // before GravarUmXMLDisco, so the disk copy is the signed text, and it is
                        // then embedded in the UPDATE below.
                        strSql = objArquivo.objArqBX.AssinarXml();
                        objArquivo.objArqBX.XmlEnvio = strSql;
                        GravarUmXMLDisco(objArquivo, objDA);

                        // The transaction opens only after signing and the disk write, so it
                        // covers just the XML update and the SITUACAO update, which commit
                        // together.
                        objTable.BeginTran(true);
                        strSql = "UPDATE DBO.LJ_BLOCOX_XML SET XML_ARQUIVO = '" + EscaparSql(strSql) + "' WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(objDA.strCodigoFilial) + "'";
                        objTable.LoadUpdate(strSql, -1);
                    }

                    // SITUACAO and the pending list are updated in memory before the control row
                    // is written; if that UPDATE or the commit throws, the catch overwrites
                    // SITUACAO with 5 and calls AtualizarPendencia again.
                    strSql = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 3 WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX + " AND CODIGO_FILIAL = '" + EscaparSql(objDA.strCodigoFilial) + "'";
                    objArquivo.SITUACAO = 3;
                    AtualizarPendencia(objArquivo);
                    objTable.LoadUpdate(strSql, -1);
                    objTable.CommitTran();

                    functionReturnValue = true;
                }
                else
                {
                    functionReturnValue = true;
                }
                
            }
            catch (Exception ex)
            {
                objTable.RollBackTran();
                // When the prepared message is empty, the exception text follows "Erro ao Assinar
                // arquivo XML. ". When the prepared message differs from the exception text, that
                // text is appended. When the two are equal, the message is kept as is, so the same
                // text does not appear twice.
                if (strParteMensagem != ex.Message)
                {
                    if (strParteMensagem.Length == 0)
                    {
                        strParteMensagem = "Erro ao " + strOpDescricao + ". " + ex.Message;
                    }
                    else
                    {
                        strParteMensagem = strParteMensagem + " " + ex.Message;
                    }
                }
                objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.GerarArqErro, strParteMensagem, objArquivo.ID_BLOCOX);
                ListMessage(strParteMensagem);

                // SITUACAO 5 is also what TratarRetornoSEFAZ assigns for error returns; the
                // Interno: prefix marks Mensagem as coming from a local exception rather than from
                // the service response.
                objArquivo.SITUACAO = 5;
                objArquivo.objArqBX.Mensagem = "Interno: " + ex.Message;
                AtualizarPendencia(objArquivo);

            }
            return functionReturnValue;
        }

        private bool GravarUmXMLDisco(Md_BlocoXArquivo objArquivo, DadosAcesso objDA, bool blnRecibo = false)
        {
            // Writes either the outgoing XML to PathBlocoX under NOME_ARQUIVO or, with blnRecibo,
            // the receipt XML to PathBlocoXRecibo with an R_ prefix. Errors inside the try are
            // logged and return false, and the callers in this file do not check the result.
            bool functionReturnValue = false;
            string strArquivo = "";
            Log objLog = objDA.objLog;

            try
            {
                if (blnRecibo)
                {
                    // Paths are joined by plain concatenation, so both folders must already end
                    // with a directory separator; for example, folder X\ and name A.xml give
                    // X\R_A.xml.
                    strArquivo = objDA.PathBlocoXRecibo + "R_" + objArquivo.NOME_ARQUIVO;
                }
                else
                {
                    strArquivo = objDA.PathBlocoX + objArquivo.NOME_ARQUIVO;
                }

                // File.Create replaces any existing file of the same name, so a later write for
                // the same file overwrites the earlier copy.
                using (FileStream fs = File.Create(strArquivo))
                {
                    byte[] conteudoArquivo;
                    if (blnRecibo)
                    {
                        conteudoArquivo = new UTF8Encoding(true).GetBytes(objArquivo.objArqBX.XmlRecibo);
                    }
                    else
                    {
                        conteudoArquivo = new UTF8Encoding(true).GetBytes(objArquivo.objArqBX.XmlEnvio);
                    }
                    
                    fs.Write(conteudoArquivo, 0, conteudoArquivo.Length);
                }

                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                string strMsg = "Erro ao gravar arquivo " + strArquivo + ". " + ex.Message;
                objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.Generico, strMsg, objArquivo.ID_BLOCOX);
            }
            
            return functionReturnValue;
        }

        private bool TransmitirUmXML(Md_BlocoXArquivo objArquivo)
        {
            // Sends one file and stores the sent XML again. objArqBX is handed to ServicoBlocoX as
            // objParametros.BlocoX, and its Status and Mensagem are read from there afterwards,
            // here and in TratarRetornoSEFAZ. Returns false when an exception is caught.
            bool functionReturnValue = false;

            try
            {                
                ParametrosConfigBlocoX objParametros = new ParametrosConfigBlocoX();
                objParametros.BlocoX = objArquivo.objArqBX;
                objParametros.CodigoFilial = _dadosAcesso.strCodigoFilial;
                objParametros.CertSubject = m_objParamSvrBXdto.CertSubject;

                // Unlike AssinarUmXML, transmission always builds the certificate from the
                // database, whatever bUsaCertDb says.
                X509Certificate2 cert = CertificadoDigitalUtil.ConstruirCertificadoDigital(objParametros.CodigoFilial, _dadosAcesso.objCnx);

                string msg;
                if (cert == null)
                {
                    msg = "Não foi possivel obter o certificado digital do banco de dados.";
                    ListMessage(msg);
                }

                // An empty XmlEnvio is filled from LJ_BLOCOX_XML, where AssinarUmXML stored the
                // signed text. A missing row throws, and the catch records that as
                // RetornoSefazErro on objArqBX.
                if (objArquivo.objArqBX.XmlEnvio.Length == 0)
                {
                    GetTable objTable = new GetTable(_dadosAcesso);
                    string strSql = "SELECT XML_ARQUIVO FROM DBO.LJ_BLOCOX_XML WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                    List<dynamic> objListaXML = objTable.LoadSelect(strSql, 180);
                    if (objListaXML.Count() == 0)
                    {
                        msg = "Erro ao transmitir XML. Dados não encontrados em LJ_BLOCOX_XML para ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + ".";
                        ListMessage(msg);
                        throw new Exception(msg);
                    }

                    objArquivo.objArqBX.XmlEnvio = objListaXML[0].XML_ARQUIVO;

                }

                // In the homologation environment, ECodRetRecepcao on the shared
                // m_objParamSvrBXdto is reset to 0 before every transmission.
                if (m_objParamSvrBXdto.TipoAmbiente == TipoAmbienteBlocoX.Homologacao)
                {
                    m_objParamSvrBXdto.ECodRetRecepcao = 0;
                }

                ServicoBlocoX objBlocoX = new ServicoBlocoX(objParametros, m_objParamSvrBXdto);
                objBlocoX.Certificado = cert;
                objBlocoX.TransmitirArquivo(m_ValidarAntesTransmitir);
                // A message containing 1009 runs AtualizarStatusArquivoJaTransmitido, which
                // extracts a receipt from the text and writes it to the control row.
                if (objArquivo.objArqBX.Mensagem.Contains("1009")) {
                    AtualizarStatusArquivoJaTransmitido(objArquivo);
                }
                

                // Both timestamps are set to now, which restarts the first-access clock that
                // ConsultarUmXML uses in homologation to hold back the configured return code.
                objArquivo.MomentoUltAcessoSEFAZ = DateTime.Now;
                objArquivo.MomentoPrimeiroAcessoSEFAZ = objArquivo.MomentoUltAcessoSEFAZ;

                //UPDATE XML
                GetTable objTable1 = new GetTable(_dadosAcesso);
                // The sent XML is written back with a fresh DATA_PARA_TRANSFERENCIA and saved to
                // disk again.
                string strSql2 = "UPDATE DBO.LJ_BLOCOX_XML SET XML_ARQUIVO = '" + objArquivo.objArqBX.XmlEnvio.Replace("'","''") + "', DATA_PARA_TRANSFERENCIA = GETDATE() WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                objTable1.LoadUpdate(strSql2, -1);

                GravarUmXMLDisco(objArquivo, _dadosAcesso);

                functionReturnValue = true;

            }
            catch (Exception ex)
            {
                // When objArqBX exists, the error is stored on it with status RetornoSefazErro and
                // not logged here; TratarRetornoSEFAZ logs that status as TransmissaoErro. Only
                // without objArqBX is the log written directly, to both destinations when an ID is
                // known and to the file alone otherwise.
                bool blnJaLogouEmOutro = false;
                int intIdBlocoX = 0;
                if (objArquivo != null)
                {
                    intIdBlocoX = objArquivo.ID_BLOCOX;

                    if (objArquivo.objArqBX != null)
                    {
                        objArquivo.objArqBX.Status = StatusRetornoBlocoX.RetornoSefazErro;
                        objArquivo.objArqBX.Mensagem = ex.Message;
                        blnJaLogouEmOutro = true;
                    }
                }

                if (!blnJaLogouEmOutro)
                {
                    m_objLog.RegistrarLog(intIdBlocoX > 0 ? Log.LogDestino.Ambos : Log.LogDestino.Arquivo, Log.Ocorrencia.TransmissaoErro, ex.Message, intIdBlocoX);
                }
            }
            
            return functionReturnValue;
        }

        public static string RetonarRecibo(string texto)
        {
            // Extracts a 36-character receipt from a message containing 1009 or 3001, and returns
            // an empty string otherwise or when no suitable dash is found. It steps from dash to
            // dash: after each dash it checks whether position 4, 9 or 14 of the remainder holds
            // another dash. On a hit it takes 36 characters starting 8 before the dash it stepped
            // past.
            string conteudoArquivo = texto;
            string aux = "";
            bool existTraco = false;
            if (conteudoArquivo.Contains("1009") || conteudoArquivo.Contains("3001"))
            {
                while (!existTraco)
                {
                    //Obtem-se o Recibo
                    int intPosicao = conteudoArquivo.IndexOf("-") + 1;
                    // Example: in 1009:12345678-ABCD-EF01-2345-6789ABCDEF01 the first dash is at
                    // 13, so intPosicao is 14. The remainder ABCD-EF01-... has a dash at 4, so
                    // Substring(5, 36) returns 12345678-ABCD-EF01-2345-6789ABCDEF01. When no test
                    // hits, the remainder becomes the new text and the next dash is tried.
                    if (intPosicao == 0) { aux = ""; break; }
                    aux = conteudoArquivo.Substring(intPosicao, conteudoArquivo.Length - intPosicao);
                    // These Substring calls need the remainder to be at least 15 characters long;
                    // a shorter tail throws ArgumentOutOfRangeException to the caller.
                    string test = aux.Substring(4, 1);
                    string test2 = aux.Substring(9, 1);
                    string test3 = aux.Substring(14, 1);
                    if (test == "-" || test2 == "-" || test3 == "-") { existTraco = true; }
                    if (existTraco) { aux = conteudoArquivo.Substring(intPosicao - 9, 36); break; }//Se existe um numero recibo retornado então descarta tudo antes e pega a partir da ocorrencia de (-) e pega os 36 caracteres 
                    else { conteudoArquivo = aux; }
                }
            }
            return aux;
        }

        /// <summary>
        /// Handles messages that report a file as already sent. For 1009 the receipt is kept, the
        /// status becomes Aguardando and the control row gets SITUACAO 4. For 3001 the message
        /// fields are cleared, the status becomes Sucesso and the row gets SITUACAO 6. The two
        /// checks run independently of each other.
        /// </summary>
        private void AtualizarStatusArquivoJaTransmitido(Md_BlocoXArquivo objArquivo) {
            if (objArquivo.objArqBX.Mensagem.Contains("1009"))
            {
                string recibo = RetonarRecibo(objArquivo.objArqBX.Mensagem);
                objArquivo.RECIBO = recibo;
                objArquivo.objArqBX.Recibo = recibo;
                objArquivo.objArqBX.SituacaoProcessamentoDescricao = "";
                objArquivo.objArqBX.Status = StatusRetornoBlocoX.Aguardando;

                GetTable objTable = new GetTable(_dadosAcesso);

                string strSql;
                // COD_RET_SEFAZ stores the integer value of the status just set, and RECIBO is
                // trimmed before it is stored.
                strSql = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 4, COD_RET_SEFAZ = " + ((int)objArquivo.objArqBX.Status).ToString() +
                        ", COD_MSG_RET_SEFAZ = '" + EscaparSql(objArquivo.objArqBX.CodMensagem) + "', MSG_RET_SEFAZ = '" + objArquivo.objArqBX.Mensagem.Replace("'","''") + "', RECIBO = '" + EscaparSql(objArquivo.objArqBX.Recibo.Trim()) + "', DATA_PARA_TRANSFERENCIA = GETDATE()" +
                        " WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                objTable.LoadUpdate(strSql, -1); 

            }
            if (objArquivo.objArqBX.Mensagem.Contains("3001")) {
                string recibo = RetonarRecibo(objArquivo.objArqBX.Mensagem);
                objArquivo.RECIBO = recibo;
                objArquivo.objArqBX.Recibo = recibo;
                // CodMensagem and Mensagem are cleared before the UPDATE, so the row's message
                // columns are written empty.
                objArquivo.objArqBX.CodMensagem = "";
                objArquivo.objArqBX.Mensagem = "";
                objArquivo.objArqBX.SituacaoProcessamentoDescricao = "";
                objArquivo.objArqBX.Status = StatusRetornoBlocoX.Sucesso;

                GetTable objTable = new GetTable(_dadosAcesso);

                string strSql;
                strSql = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 6, COD_RET_SEFAZ = " + ((int)objArquivo.objArqBX.Status).ToString() +
                        ", COD_MSG_RET_SEFAZ = '" + EscaparSql(objArquivo.objArqBX.CodMensagem) + "', MSG_RET_SEFAZ = '" + objArquivo.objArqBX.Mensagem.Replace("'", "''") + "', RECIBO = '" + EscaparSql(objArquivo.objArqBX.Recibo.Trim()) + "', DATA_PARA_TRANSFERENCIA = GETDATE()" +
                        " WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                objTable.LoadUpdate(strSql, -1);
            }
        }

        private bool ConsultarUmXML(Md_BlocoXArquivo objArquivo)
        {
            // Asks the service for the processing result of the file by RECIBO. As with
            // transmission, the answer is left in objArqBX for TratarRetornoSEFAZ, and a caught
            // exception becomes status RetornoSefazErro with its message.
            bool functionReturnValue = false;

            try
            {
                ParametrosConfigBlocoX objParametros = new ParametrosConfigBlocoX();
                objParametros.BlocoX = objArquivo.objArqBX;
                objParametros.CodigoFilial = _dadosAcesso.strCodigoFilial;
                objParametros.CertSubject = m_objParamSvrBXdto.CertSubject;

                // MinValue means no access was recorded yet, so the first query starts the clock.
                if (objArquivo.MomentoPrimeiroAcessoSEFAZ == DateTime.MinValue)
                {
                    objArquivo.MomentoPrimeiroAcessoSEFAZ = DateTime.Now;
                }

                if (m_objParamSvrBXdto.TipoAmbiente == TipoAmbienteBlocoX.Homologacao)
                {
                    // In homologation, ECodRetConsulta stays 0 until ETempoRespostaConsulta
                    // seconds have passed since the first access, and then takes ECodigoRetorno.
                    // With 30 seconds, a query 10 seconds after transmission gets 0, and one at 30
                    // seconds or later gets ECodigoRetorno.
                    if (objArquivo.MomentoPrimeiroAcessoSEFAZ.AddSeconds(m_objParamSvrBXdto.ETempoRespostaConsulta) <= DateTime.Now)
                    {
                        m_objParamSvrBXdto.ECodRetConsulta = m_objParamSvrBXdto.ECodigoRetorno;
                    }
                    else
                    {
                        m_objParamSvrBXdto.ECodRetConsulta = 0;
                    }
                }

                ServicoBlocoX objBlocoX = new ServicoBlocoX(objParametros, m_objParamSvrBXdto);
                objBlocoX.ConsultarArquivo(objArquivo.RECIBO);
                objArquivo.MomentoUltAcessoSEFAZ = DateTime.Now;

                functionReturnValue = true;

            }
            catch (Exception ex)
            {
                objArquivo.objArqBX.Status = StatusRetornoBlocoX.RetornoSefazErro;
                objArquivo.objArqBX.Mensagem = ex.Message;
            }
           
            return functionReturnValue;
        }

        private int TratarRetornoSEFAZ(Md_BlocoXArquivo objArquivo)
        {
            // Turns objArqBX.Status into the file's SITUACAO and logs it, saves the receipt when
            // the file is approved, and writes the control row and the in-memory copies. It then
            // sets m_AcaoAtual for the next step and returns the status as an integer, or 0 if an
            // exception is caught.
            int functionReturnValue = 0;

            try
            {
                Log.Ocorrencia enumOcorrencia;
                string strMensagem;
                string strSql;

                GetTable objTable = new GetTable(_dadosAcesso);

                // Aguardando and Sucesso need a non-empty receipt to reach SITUACAO 4 or 6;
                // without one they fall to 5, as Desconhecido and Erro do. RetornoSefazErro and
                // any other value leave SITUACAO as it was.
                switch (objArquivo.objArqBX.Status)
                {
                    case StatusRetornoBlocoX.Desconhecido:
                        enumOcorrencia = Log.Ocorrencia.RetSEFAZdesconhecido;
                        objArquivo.SITUACAO = 5;
                        AtualizarPendencia(objArquivo);

                        break;
                    case StatusRetornoBlocoX.Aguardando:
                        enumOcorrencia = Log.Ocorrencia.RetSEFAZaguardando;
                        if (objArquivo.objArqBX.Recibo.Length > 0)
                        {
                            objArquivo.SITUACAO = 4;
                        }
                        else
                        {
                            objArquivo.SITUACAO = 5;
                        }
                        AtualizarPendencia(objArquivo);
                        break;
                    case StatusRetornoBlocoX.Sucesso:
                        enumOcorrencia = Log.Ocorrencia.RetSEFAZok;
                        if (objArquivo.objArqBX.Recibo.Length > 0)
                        {
                            objArquivo.SITUACAO = 6;
                        }
                        else
                        {
                            objArquivo.SITUACAO = 5;
                        }
                        AtualizarPendencia(objArquivo);
                        break;
                    case StatusRetornoBlocoX.Erro:
                        enumOcorrencia = Log.Ocorrencia.RetSEFAZerro;
                        objArquivo.SITUACAO = 5;
                        AtualizarPendencia(objArquivo);
                        break;
                    case StatusRetornoBlocoX.RetornoSefazErro:
                        enumOcorrencia = Log.Ocorrencia.TransmissaoErro;
                        break;
                    default:
                        enumOcorrencia = Log.Ocorrencia.TransmissaoErro;
                        break;
                }
                // The log entry is skipped only when the status is Aguardando and COD_RET_SEFAZ
                // already holds that same status, so repeated queries that keep returning
                // Aguardando log once. The text joins SituacaoProcessamentoDescricao and Mensagem
                // with " - " only when both are non-empty.
                if (objArquivo.objArqBX.Status != StatusRetornoBlocoX.Aguardando || (int)objArquivo.objArqBX.Status != objArquivo.COD_RET_SEFAZ)
                {
                    strMensagem = objArquivo.objArqBX.SituacaoProcessamentoDescricao;
                    if (objArquivo.objArqBX.SituacaoProcessamentoDescricao.Length > 0 && objArquivo.objArqBX.Mensagem.Length > 0)
                    {
                        strMensagem = strMensagem + " - ";
                    }
                    strMensagem = strMensagem + objArquivo.objArqBX.Mensagem;

                    m_objLog.RegistrarLog(Log.LogDestino.Ambos, enumOcorrencia, strMensagem, objArquivo.ID_BLOCOX);
                }

                // Only approved files (SITUACAO 6) get the receipt XML saved, both to disk under
                // the R_ prefix and to XML_RECIBO.
                if (objArquivo.SITUACAO == 6)
                {
                    //grava xml de recebido em disco e banco
                    objTable = new GetTable(_dadosAcesso);

                    GravarUmXMLDisco(objArquivo, _dadosAcesso, true);
                    strSql = "UPDATE DBO.LJ_BLOCOX_XML SET XML_RECIBO = '" + objArquivo.objArqBX.XmlRecibo.Replace("'","''") + "', DATA_PARA_TRANSFERENCIA = GETDATE() WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                    objTable.LoadUpdate(strSql, -1);

                }

                // The control row is rewritten on every call, even when SITUACAO did not change,
                // which refreshes DATA_PARA_TRANSFERENCIA and the return columns.
                strSql = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = " + objArquivo.SITUACAO.ToString() + ", COD_RET_SEFAZ = " + ((int)objArquivo.objArqBX.Status).ToString() +
                        ", COD_MSG_RET_SEFAZ = '" + EscaparSql(objArquivo.objArqBX.CodMensagem) + "', MSG_RET_SEFAZ = '" + objArquivo.objArqBX.Mensagem.Replace("'","''") + "', RECIBO = '" + EscaparSql(objArquivo.objArqBX.Recibo) + "', DATA_PARA_TRANSFERENCIA = GETDATE()" +
                        " WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " AND CODIGO_FILIAL = '" + EscaparSql(_dadosAcesso.strCodigoFilial) + "'";
                objTable.LoadUpdate(strSql, -1);

                // These copies are what the next call compares against at the log check above.
                objArquivo.COD_RET_SEFAZ = (int)objArquivo.objArqBX.Status;
                objArquivo.MSG_RET_SEFAZ = objArquivo.objArqBX.Mensagem;
                objArquivo.RECIBO = objArquivo.objArqBX.Recibo;

                AtualizarPendencia(objArquivo);

                functionReturnValue = (int)objArquivo.objArqBX.Status;

                m_SituacaoUltArquivo = objArquivo.SITUACAO;

                // SITUACAO maps to the next action: 0 and 1 generate, 2 signs, 3 transmits and 4
                // queries, while 5 or 6 finish the file and return to ProcessandoArquivo. Any
                // other value leaves m_AcaoAtual unchanged.
                switch (objArquivo.SITUACAO)
                {
                    case 0:
                    case 1:
                        m_AcaoAtual = eAcaoAtual.GerandoArquivo;
                        break;
                    case 2:
                        m_AcaoAtual = eAcaoAtual.AssinandoArquivo;
                        break;
                    case 3:
                        m_AcaoAtual = eAcaoAtual.TransmitindoArquivo;
                        break;
                    case 4:
                        m_AcaoAtual = eAcaoAtual.ConsultandoArquivo;
                        break;
                    case 5:
                    case 6:                        
                        // Outside the Normal context the final outcome is also shown. RZ files
                        // name the equipment and the full date, other files the month and year,
                        // followed by the receipt when approved or the SEFAZ message when
                        // rejected.
                        if (m_ContextoOperacao != eContextoOperacao.Normal) {
                            string msgErro = "Arquivo ";

                            if (objArquivo.TIPO_ARQUIVO == "RZ")
                            {
                                msgErro = msgErro + "RZ ECF " + objArquivo.ID_EQUIPAMENTO + " " + objArquivo.DATA_MES.ToString("dd/MM/yyyy");
                            }
                            else
                            {
                                msgErro = msgErro + "EM " + objArquivo.DATA_MES.ToString("MM/yyyy");
                            }

                            if (objArquivo.SITUACAO == 6)
                            {
                                msgErro = msgErro + " aprovado. Recibo = " + objArquivo.RECIBO;
                            }
                            else {
                                msgErro = msgErro + " rejeitado. " + objArquivo.MSG_RET_SEFAZ;
                            }                                

                            ListMessage(msgErro); 
                        }
      
                        m_AcaoAtual = eAcaoAtual.ProcessandoArquivo;
                        break;
                }
            }
            catch (Exception ex)
            {
                string strMsg = "Erro ao tratar retorno da SEFAZ. " + ex.Message;
                m_objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.Generico, strMsg, objArquivo.ID_BLOCOX);
                ListMessage(strMsg);
            }

            return functionReturnValue;
        }


        private bool GerarUmArquivoInterno(Md_BlocoXArquivo objArquivo, DadosAcesso objDA = null)
        {
            // Generates and signs one file, and on success makes it the current file for the
            // timer. m_blnPodeProcTimer is false while the work runs and is set back to true when
            // the method finishes.
            Log objLog;
            string strParteMensagem = "";

            bool functionReturnValue = false;

            bool blnSucesso = false;

            m_blnPodeProcTimer = false;

            // Without an explicit DadosAcesso, the instance's _dadosAcesso is used.
            if (objDA == null)
                objDA = _dadosAcesso;
            objLog = objDA.objLog;
            
            // Stock processing is locked only for EM files, and ProcessoEstoqueBloqueado keeps
            // later calls from locking it again.
            if (objArquivo.TIPO_ARQUIVO == "EM")
            {
                if (!ProcessoEstoqueBloqueado)
                {
                    ProcessoEstoqueBloqueado = bloqueio.BloquearProcessamentoEstoque();
                }
            }

            try
            {
                strParteMensagem = "gerar um arquivo";

                GetTable objTable = new GetTable(objDA);

                // Signing runs only after generation succeeds. AssinarUmXML also returns true for
                // files that are already signed, so a file resumed at a later step still counts as
                // a success.
                blnSucesso = GerarUmXML(objArquivo, objDA);
                if (blnSucesso == true)
                {
                    blnSucesso = AssinarUmXML(objArquivo, objDA);
                    if (blnSucesso == true)
                    {
                        // On success the timer is rearmed: the counters are reset,
                        // lngExecutarTimer is set to 1, and System.Timers.Timer.Interval is set to
                        // 1000 milliseconds, so the timer fires about once a second.
                        m_objArquivoAtual = objArquivo;
                        lngExecucoesTimer = 0;
                        lngExecutarTimer = 1;
                        m_blnPodeProcTimer = true;
                        aTimer.Interval = 1000;
                    }
                }
                // Any failure clears m_objArquivoAtual, so a file that did not finish generating
                // and signing is not left as the current one.
                if (!blnSucesso)
                {
                    m_objArquivoAtual = null;
                }
                functionReturnValue = blnSucesso;
            }
            catch (Exception ex)
            {
                string strMsg = strParteMensagem.Length > 0 ? "Erro ao " + strParteMensagem + ". " + ex.Message : ex.Message;
                m_blnPodeProcTimer = true;
                objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMsg, 0);
                ListMessage(strMsg);
            }

            m_blnPodeProcTimer = true;
            return functionReturnValue;
        }

        public void Gravar(ConfigFile configFile)
        {
            // Builds BX.cfg next to the executing assembly as one key-plus-value line per setting,
            // keyed by the cst constants that Ler searches for. Connection data is written only
            // when a server name exists, and DataIniBX uses yyyyMMdd, the form Ler parses.
            string strArquivo = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "BX.cfg";
            string strConteudo = "";

            if (configFile.InfoConexao.Servidor.Length > 0)
            {
                strConteudo = strConteudo + cstServidor + configFile.InfoConexao.Servidor + cstCRLF;
                strConteudo = strConteudo + cstBD + configFile.InfoConexao.BD + cstCRLF;
                strConteudo = strConteudo + cstUsuario + configFile.InfoConexao.Usuario + cstCRLF;
                strConteudo = strConteudo + cstSenha + configFile.InfoConexao.Senha + cstCRLF;
                strConteudo = strConteudo + cstAW + configFile.InfoConexao.AW.ToString() + cstCRLF;
                strConteudo = strConteudo + cstConString + configFile.InfoConexao.ConnectionString + cstCRLF;
            }
            
            if (CertSubject.Length > 0)
            {
                strConteudo = strConteudo + cstCertSubject + CertSubject + cstCRLF;
            }


            strConteudo = strConteudo + cstCertDb + configFile.CertDb.ToString() + cstCRLF;


            if (configFile.DataIniBXValida)
            {
                strConteudo = strConteudo + cstDataIniBX + configFile.DataIniBX.ToString("yyyyMMdd") + cstCRLF;
            }

            // CodigoFilial is written last, with no trailing cstCRLF; ObterConteudoCampo handles
            // this by taking the rest of the text when no line break follows the key.
            if (configFile.CodigoFilial.Length > 0)
            {
                strConteudo = strConteudo + cstCodigoFilial + configFile.CodigoFilial;
            }
            //gravar no arquivo somente se tiver algo no conteudo
            if (strConteudo.Length > 0)
            {
                // WriteAllText replaces the whole file, so keys skipped above, such as an empty
                // server, subject or branch, disappear from it.
                System.IO.File.WriteAllText(strArquivo, strConteudo);
            }

         }

        public void Ler()
        {
            // Reads BX.cfg from the assembly folder only when it exists, and changes nothing
            // otherwise. A missing key yields an empty string, so a missing boolean reads as
            // false.
            string strArquivo = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "BX.cfg";

            if (System.IO.File.Exists(strArquivo))
            {
                string strConteudo = System.IO.File.ReadAllText(strArquivo);

                this.ConfigFile.InfoConexao.Servidor = ObterConteudoCampo(cstServidor, strConteudo);

                this.ConfigFile.InfoConexao.BD = ObterConteudoCampo(cstBD, strConteudo);

                this.ConfigFile.InfoConexao.Usuario = ObterConteudoCampo(cstUsuario, strConteudo);

                this.ConfigFile.InfoConexao.Senha = ObterConteudoCampo(cstSenha, strConteudo);

                var aWStr = ObterConteudoCampo(cstAW, strConteudo);
                // ToLower makes the comparison ignore case, which matches the True and False that
                // bool.ToString produces in Gravar.
                this.ConfigFile.InfoConexao.AW = aWStr.ToLower() == "true";

                this.ConfigFile.InfoConexao.ConnectionString = ObterConteudoCampo(cstConString, strConteudo);

                CertSubject = ObterConteudoCampo(cstCertSubject, strConteudo);
            
                this.ConfigFile.CodigoFilial = ObterConteudoCampo(cstCodigoFilial, strConteudo);

                var StrConfFile = string.Empty;

                StrConfFile = ObterConteudoCampo(cstCertDb, strConteudo);
                this.ConfigFile.CertDb = StrConfFile.ToLower() == "true";

                StrConfFile = ObterConteudoCampo(cstDataIniBX, strConteudo);
                // Only a value of exactly 8 characters is parsed as yyyyMMdd: 4 digits of year, 2
                // of month and 2 of day. Otherwise DataIniBX and DataIniBXValida keep their
                // current values, and non-numeric text makes Convert.ToInt32 throw a
                // FormatException to the caller.
                if (StrConfFile.Length == 8)
                {
                    this.ConfigFile.DataIniBX =  new DateTime(Convert.ToInt32(StrConfFile.Substring(0, 4)), Convert.ToInt32(StrConfFile.Substring(4, 2)), Convert.ToInt32(StrConfFile.Substring(6, 2)));
                    this.ConfigFile.DataIniBXValida = true;
                }

            }
        }

        private static string ObterConteudoCampo(string Campo, string ConteudoArquivo)
        {
            // Returns the text that follows the first occurrence of Campo, up to the next cstCRLF
            // or to the end of the content when none follows; it is empty when Campo is absent.
            // For a 4-character key whose next break lies 9 characters after the key's start, the
            // value is the 5 characters in between.
            string str = "";
            int intQuebra;
            int intPosição = ConteudoArquivo.IndexOf(Campo);
            if (intPosição >= 0)
            {
                string StrTrecho = ConteudoArquivo.Substring(intPosição);
                intQuebra = StrTrecho.IndexOf(cstCRLF);
                // intQuebra counts from the key's first character, so subtracting Campo.Length
                // gives the value's length.
                if (intQuebra > 0)
                {
                    StrTrecho = StrTrecho.Substring(Campo.Length, intQuebra - Campo.Length);
                }
                else
                {
                    StrTrecho = StrTrecho.Substring(Campo.Length);
                }

                str = StrTrecho;

            }
            return str;
        }

    }
}
