/*
 * Generates one BlocoX XML file, either a Redução Z ("RZ") or a monthly stock ("EM") file, by
 * driving a per-branch control row in LJ_BLOCOX_CONTROLE_GERA_XML. GerarUmXML reads that row,
 * decides whether generation is needed, and may reset a previously processed row. It then either
 * creates the row and marks it situation 2 itself in ACBrLib mode, or hands the work to a stored
 * procedure. Afterwards it re-reads the same row and reports failure when the row is missing or
 * its situation is still below 2. Whenever it reads the row or changes it directly, it copies the
 * fields into objArquivo and calls AtualizarPendencia; TextoSql escapes every text value pasted
 * into the SQL.
 */
using Dapper;
using Beltaro.BlocoX.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Beltaro.BlocoX
{
    public partial class Main
    {
        #region "Lado Cliente"

    private bool GerarUmXML(Md_BlocoXArquivo objArquivo, DadosAcesso objDA)
        {
            // Starts false so that any exception leaves the method returning false.
            bool GerarUmXML = false;
            string strMsgErro = "";
            string strAcao = "Gerar arquivo XML";
            string strSQL;
            // Kept outside the type branches because the final re-read reuses whichever lookup
            // query the RZ or EM branch built.
            string strSQLConsulta = "";
            List<dynamic> Resultado;
            Log Log = objDA.objLog;
            GetTable Banco = new GetTable(objDA);
            // Set only when the lookup finds no control row; it decides both the insert in ACBrLib
            // mode and the skip of the reset step.
            Boolean InserirCtrlGerXML = false;
            try
            {

                #region Criar registro se não existir
                // An RZ control row is identified by branch, equipment, month, CRO and CRZ
                // together.
                if (objArquivo.TIPO_ARQUIVO == "RZ")
                {
                    strAcao += " do tipo 'Redução Z'";
                    strSQLConsulta = "SELECT SITUACAO, ISNULL(COD_RET_SEFAZ, -1) AS COD_RET_SEFAZ, " +
                             "ISNULL(MSG_RET_SEFAZ, '') AS MSG_RET_SEFAZ, ISNULL(RECIBO, '') AS RECIBO, ID_BLOCOX " +
                             "FROM DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                             "WHERE CODIGO_FILIAL = '" + TextoSql(_dadosAcesso.strCodigoFilial) + "' " +
                                "AND TIPO_ARQUIVO = 'RZ' " +
                                "AND ID_EQUIPAMENTO = '" + TextoSql(objArquivo.ID_EQUIPAMENTO) + "' " +
                                "AND DATA_MES = '" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "' " +
                                "AND CRO = " + objArquivo.CRO.ToString() + " " +
                                "AND CRZ = " + objArquivo.CRZ.ToString();
                    Resultado = Banco.LoadSelect(strSQLConsulta);
                    if (Resultado.Count() == 0)
                    {
                        InserirCtrlGerXML = true;
                    }
                    else
                    {
                        // Copies the stored state into objArquivo; the query already maps NULL
                        // COD_RET_SEFAZ to -1 and NULL message and receipt to empty strings, so
                        // these fields get no nulls.
                        objArquivo.ID_BLOCOX = Resultado[0].ID_BLOCOX;
                        objArquivo.SITUACAO = Resultado[0].SITUACAO;
                        objArquivo.COD_RET_SEFAZ = Resultado[0].COD_RET_SEFAZ;
                        objArquivo.MSG_RET_SEFAZ = Resultado[0].MSG_RET_SEFAZ;
                        objArquivo.RECIBO = Resultado[0].RECIBO;
                        AtualizarPendencia(objArquivo);
                    }

                    // Because | binds tighter than ||, this reads (no row or forced regeneration)
                    // or situation below 2. For example, an existing row with SITUACAO 3 and
                    // OBRIGA_REGERAR false skips generation and goes straight to the re-read,
                    // which then succeeds.
                    if (InserirCtrlGerXML | objArquivo.OBRIGA_REGERAR || objArquivo.SITUACAO < 2)  // Gerar RZ
                    {
                        // Runs only for an existing row already at situation 2 or higher, which
                        // with the condition above means OBRIGA_REGERAR forced it; the row is put
                        // back to situation 1 before generating again.
                        if (!InserirCtrlGerXML & objArquivo.SITUACAO > 1) // caso seja preciso: reprocessar do registro antido
                        {
                            // Records the old state before it is wiped; any negative return code,
                            // such as the -1 placeholder, is written as an empty value.
                            string strLogAntes = "Situação antes de regerar: " +
                                                 "SITUACAO=" + objArquivo.SITUACAO.ToString() +
                                                 ", COD_RET_SEFAZ=" + ((objArquivo.COD_RET_SEFAZ < 0 && objArquivo.COD_RET_SEFAZ != 3) ? "" : objArquivo.COD_RET_SEFAZ.ToString()) +
                                                 ", MSG_RET_SEFAZ='" + objArquivo.MSG_RET_SEFAZ + "'" +
                                                 ", RECIBO='" + objArquivo.RECIBO + "'.";

                            // The log entry and the reset UPDATE share this transaction; if either
                            // throws, the catch block rolls it back.
                            Banco.BeginTran(true);

                            Log.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.RegerarArquivo, strLogAntes, objArquivo.ID_BLOCOX);

                            // Restores the row to situation 1 and clears SEFAZ return code,
                            // message and receipt, so later steps see it as not yet generated.
                            strSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                     "SET SITUACAO = 1, COD_RET_SEFAZ = NULL, MSG_RET_SEFAZ = NULL, RECIBO = NULL " +
                                     "WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " " +
                                     "AND CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                            Banco.LoadUpdate(strSQL);
                            
                            Banco.CommitTran();
                            // Mirrors the database reset in memory, using -1 and empty strings
                            // just as the lookup query maps NULLs.
                            objArquivo.SITUACAO = 1;
                            objArquivo.COD_RET_SEFAZ = -1;
                            objArquivo.MSG_RET_SEFAZ = "";
                            objArquivo.RECIBO = "";
                            AtualizarPendencia(objArquivo);
                        }

                        // In ACBrLib mode this code creates and advances the control row itself;
                        // otherwise the stored procedure is expected to create or update it, and
                        // nothing here inserts it.
                        if (m_ETipo == EnumTipoExecucao.ACBrLib)
                        {
                            if (InserirCtrlGerXML) // Criar registro 
                            {
                                // Builds the next ID per branch: a highest ID of 41 gives 42, and
                                // no rows gives ISNULL 0 and so ID 1. The read and the insert run
                                // as separate statements, not inside one transaction.
                                strSQL = "SELECT ISNULL(MAX(ID_BLOCOX), 0) AS ID " +
                                         "FROM DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                         "WHERE CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                                Resultado = Banco.LoadSelect(strSQL);
                                objArquivo.ID_BLOCOX = Resultado[0].ID + 1;
                                // New RZ rows start at situation 1 with empty SEFAZ fields, and
                                // DATA_PARA_TRANSFERENCIA is set by the server's GETDATE().
                                strSQL = "INSERT INTO DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                             "(ID_BLOCOX, CODIGO_FILIAL, TIPO_ARQUIVO, ID_EQUIPAMENTO, CRO, CRZ, DATA_MES, " +
                                                     "SITUACAO, COD_RET_SEFAZ, MSG_RET_SEFAZ, RECIBO, DATA_PARA_TRANSFERENCIA) " +
                                             "VALUES(" + objArquivo.ID_BLOCOX.ToString() + ", " +
                                                     "'" + TextoSql(objDA.strCodigoFilial) + "', " +
                                                     "'RZ', " +
                                                     "'" + TextoSql(objArquivo.ID_EQUIPAMENTO) + "', " +
                                                     objArquivo.CRO.ToString() + ", " +
                                                     objArquivo.CRZ.ToString() + ", " +
                                                     "'" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "', " +
                                                     "1, NULL, NULL, NULL, GETDATE())";
                                Banco.LoadInsert(strSQL);
                                objArquivo.SITUACAO = 1;
                                objArquivo.COD_RET_SEFAZ = -1;
                                objArquivo.MSG_RET_SEFAZ = "";
                                objArquivo.RECIBO = "";
                                AtualizarPendencia(objArquivo);
                            }
                            // Waits before moving the row to situation 2; the insert or reset
                            // above has already been written at situation 1.
                            Aguardar(5);
                            // Setting situation 2 is what lets the final re-read accept the row in
                            // ACBrLib mode.
                            strSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 2 " +  // Situação: Solicitação em processamento
                                     "WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " " +
                                     "AND CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                            Banco.LoadUpdate(strSQL);
                            objArquivo.SITUACAO = 2;
                            AtualizarPendencia(objArquivo);
                        }
                        else // Utilizar LX_BLOCOX_GERA_XML_REDUCAOZ
                        {
                            // Arguments are passed by position in the order CRO, CRZ, month
                            // (yyyyMMdd), equipment, branch, terminal, accreditation number; text
                            // values are quoted and escaped with TextoSql.
                            strSQL = "EXEC DBO.LX_BLOCOX_GERA_XML_REDUCAOZ " +
                                     objArquivo.CRO.ToString() + ", " +
                                     objArquivo.CRZ.ToString() + ", " +
                                     "'" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "', " +
                                     "'" + TextoSql(objArquivo.ID_EQUIPAMENTO) + "', " +
                                     "'" + TextoSql(objDA.strCodigoFilial) + "', " +
                                     "'" + TextoSql(objDA.strTerminal) + "', " +
                                     "'" + TextoSql(objDA.strNumeroCredenciamento) + "'";
                            // Passes 120 as a second argument to LoadInsert, unlike the plain
                            // inserts above; the resulting row state is seen only by the re-read
                            // further down.
                            Banco.LoadInsert(strSQL, 120);
                        }
                    }
                }
                #endregion Criar registro se não existir
                #region Levantar informações de registro já processado ou em processamento
                // An EM control row is identified only by branch and month, so one stock file
                // exists per branch per month.
                if (objArquivo.TIPO_ARQUIVO == "EM")
                {
                        strAcao += " do tipo 'Estoque Mensal'";
                    strSQLConsulta = "SELECT SITUACAO, ISNULL(COD_RET_SEFAZ, -1) AS COD_RET_SEFAZ, " +
                             "ISNULL(MSG_RET_SEFAZ, '') AS MSG_RET_SEFAZ, ISNULL(RECIBO, '') AS RECIBO, ID_BLOCOX " +
                             "FROM DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                             "WHERE CODIGO_FILIAL = '" + TextoSql(_dadosAcesso.strCodigoFilial) + "' " +
                                "AND TIPO_ARQUIVO = 'EM' " +
                                "AND DATA_MES = '" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "'";
                    Resultado = Banco.LoadSelect(strSQLConsulta);
                    if (Resultado.Count() == 0)
                    {
                        InserirCtrlGerXML = true;
                    }
                    else
                    {
                        objArquivo.ID_BLOCOX = Resultado[0].ID_BLOCOX;
                        objArquivo.SITUACAO = Resultado[0].SITUACAO;
                        objArquivo.COD_RET_SEFAZ = Resultado[0].COD_RET_SEFAZ;
                        objArquivo.MSG_RET_SEFAZ = Resultado[0].MSG_RET_SEFAZ;
                        objArquivo.RECIBO = Resultado[0].RECIBO;
                        AtualizarPendencia(objArquivo);
                    }
                    #endregion Levantar informações de registro já processado ou em processamento
                    #region Iniciar processamento
                    // Same decision as for RZ: no row, forced regeneration, or situation below 2.
                    if (InserirCtrlGerXML | objArquivo.OBRIGA_REGERAR || objArquivo.SITUACAO < 2)  // Gerar EM
                    {
                            // Same reset path as for RZ: log the old state, then set the row back
                            // to situation 1 inside a transaction.
                            if (!InserirCtrlGerXML & objArquivo.SITUACAO > 1) // caso seja preciso: reprocessar do registro antido
                        {
                            string strLogAntes = "Situação antes de regerar: " +
                                                 "SITUACAO=" + objArquivo.SITUACAO.ToString() +
                                                 ", COD_RET_SEFAZ=" + ((objArquivo.COD_RET_SEFAZ < 0 && objArquivo.COD_RET_SEFAZ != 3) ? "" : objArquivo.COD_RET_SEFAZ.ToString()) +
                                                 ", MSG_RET_SEFAZ='" + objArquivo.MSG_RET_SEFAZ + "'" +
                                                 ", RECIBO='" + objArquivo.RECIBO + "'.";

                            Banco.BeginTran(true);

                            Log.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.RegerarArquivo, strLogAntes, objArquivo.ID_BLOCOX);

                            strSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                     "SET SITUACAO = 1, COD_RET_SEFAZ = NULL, MSG_RET_SEFAZ = NULL, RECIBO = NULL " +
                                     "WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " " +
                                     "AND CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                            Banco.LoadUpdate(strSQL);

                            Banco.CommitTran();
                            objArquivo.SITUACAO = 1;
                            objArquivo.COD_RET_SEFAZ = -1;
                            objArquivo.MSG_RET_SEFAZ = "";
                            objArquivo.RECIBO = "";
                            AtualizarPendencia(objArquivo);
                        }

                        if (m_ETipo == EnumTipoExecucao.ACBrLib)
                        {
                            if (InserirCtrlGerXML) // Criar registro 
                            {
                                strSQL = "SELECT ISNULL(MAX(ID_BLOCOX), 0) AS ID " +
                                         "FROM DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                         "WHERE CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                                Resultado = Banco.LoadSelect(strSQL);
                                // Same per-branch MAX+1 numbering as for RZ.
                                objArquivo.ID_BLOCOX = Resultado[0].ID + 1;
                                // The EM insert leaves out equipment, CRO and CRZ, which only
                                // identify RZ rows.
                                strSQL = "INSERT INTO DBO.LJ_BLOCOX_CONTROLE_GERA_XML " +
                                             "(ID_BLOCOX, CODIGO_FILIAL, TIPO_ARQUIVO, DATA_MES, SITUACAO, COD_RET_SEFAZ, MSG_RET_SEFAZ, RECIBO, DATA_PARA_TRANSFERENCIA) " +
                                             "VALUES(" + objArquivo.ID_BLOCOX.ToString() + ", " +
                                                     "'" + TextoSql(objDA.strCodigoFilial) + "', " +
                                                     "'EM', " +
                                                     "'" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "', " +
                                                     "1, NULL, NULL, NULL, GETDATE())";
                                Banco.LoadInsert(strSQL);
                                objArquivo.SITUACAO = 1;
                                objArquivo.COD_RET_SEFAZ = -1;
                                objArquivo.MSG_RET_SEFAZ = "";
                                objArquivo.RECIBO = "";
                                AtualizarPendencia(objArquivo);
                            }
                            Aguardar(5);
                            strSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 2 " +  // Situação: Solicitação em processamento
                                     "WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " " +
                                     "AND CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                            Banco.LoadUpdate(strSQL);
                            objArquivo.SITUACAO = 2;
                            AtualizarPendencia(objArquivo);
                        }
                        else // Utilizar LX_BLOCOX_GERA_XML_ESTOQUE
                        {
                            // The fourth argument is 1 when m_ValidarSchemaAntesTransmitir is set,
                            // and the fifth is 1 when the file may be generated empty.
                            strSQL = "EXEC DBO.LX_BLOCOX_GERA_XML_ESTOQUE " +
                                "'" + TextoSql(objDA.strCodigoFilial) + "', " +
                                "'" + objArquivo.DATA_MES.ToString("yyyyMMdd") + "', " +
                                "'" + TextoSql(objDA.strNumeroCredenciamento) + "', " +
                                (m_ValidarSchemaAntesTransmitir ? "1" : "0") + ", " +
                                (objArquivo.PermiteGerarVazio ? "1" : "0");
                            Banco.LoadInsert(strSQL, 120);
                        }
                    }
                    #endregion Iniciar processamento
                }
                #region Procesamento completo 
                // Runs the lookup again to see the state left by the insert, the update or the
                // stored procedure.
                Resultado = Banco.LoadSelect(strSQLConsulta);
                if (Resultado.Count() == 0)
                {
                    // A missing row after generation is the only failure in this block that is
                    // written to the log as well as listed.
                    strMsgErro = "Erro ao " + strAcao + ". Dados não encontrados em LJ_BLOCOX_CONTROLE_GERA_XML.";
                    Log.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.GerarArqErro, strMsgErro, objArquivo.ID_BLOCOX);
                    ListMessage(strMsgErro);
                }
                else
                {
                    objArquivo.ID_BLOCOX = Resultado[0].ID_BLOCOX;
                    objArquivo.SITUACAO = Resultado[0].SITUACAO;
                    objArquivo.COD_RET_SEFAZ = Resultado[0].COD_RET_SEFAZ;
                    objArquivo.MSG_RET_SEFAZ = Resultado[0].MSG_RET_SEFAZ;
                    objArquivo.RECIBO = Resultado[0].RECIBO;
                    AtualizarPendencia(objArquivo);

                    // A situation still below 2 means generation did not advance the row; this
                    // case is listed but not logged.
                    if (objArquivo.SITUACAO < 2)
                    {
                        strMsgErro = "Erro ao " + strAcao + ". Situação " + objArquivo.SITUACAO.ToString() + " inválida após a geração.";
                        ListMessage(strMsgErro);
                    }
                }
                // Success depends only on whether an error message was built above.
                GerarUmXML = strMsgErro.Length == 0;
                #endregion Procesamento completo

            }
            catch (Exception ex)
            {
                // Rolls back any transaction opened by a reset step that failed before its commit.
                Banco.RollBackTran();
                // "@LXNAOGERA" in the exception text marks a case that is not generated: the local
                // situation becomes 999, and the error is logged as a warning but neither listed
                // nor written back to the table.
                if (ex.Message.Contains("@LXNAOGERA"))
                {
                    objArquivo.SITUACAO = 999;
                    objArquivo.objArqBX.Mensagem = "Interno: " + ex.Message;
                    AtualizarPendencia(objArquivo);
                    strMsgErro = strAcao + ": " + ex.Message;
                    Log.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.Aviso, strMsgErro, objArquivo.ID_BLOCOX);
                }
                else
                {
                    // "@LXDATAERR" sets the local situation to 5 and stores the message for the
                    // pending-file display; the error handling below runs as well.
                    if (ex.Message.Contains("@LXDATAERR"))
                    {
                        objArquivo.SITUACAO = 5; // Solicitação com erro
                        objArquivo.objArqBX.Mensagem = "Interno: " + ex.Message;
                        AtualizarPendencia(objArquivo);
                    }

                    // Builds the error text, adding the exception message to any message already
                    // built before the exception.
                    if (strMsgErro != ex.Message)
                    {
                        if (strMsgErro.Length == 0)
                            strMsgErro = "Erro ao " + strAcao + ". " + ex.Message;
                        else
                            strMsgErro += " " + ex.Message;

                        // Records the failure on the control row as situation 5 with code -2; any
                        // failure of this update is ignored so the original error can still be
                        // logged.
                        try
                        {
                            strSQL = "UPDATE DBO.LJ_BLOCOX_CONTROLE_GERA_XML SET SITUACAO = 5, COD_RET_SEFAZ = -2 " +  // Situação: Solicitação com erro
                                     "WHERE ID_BLOCOX = " + objArquivo.ID_BLOCOX.ToString() + " " +
                                     "AND CODIGO_FILIAL = '" + TextoSql(objDA.strCodigoFilial) + "'";
                            Banco.LoadUpdate(strSQL);
                        }
                        catch (Exception) { }
                    }
                    // Reached for every exception except "@LXNAOGERA", so each one is both logged
                    // and listed.
                    Log.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.GerarArqErro, strMsgErro, objArquivo.ID_BLOCOX);
                    ListMessage(strMsgErro);
                }
            }
            return GerarUmXML;
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling each quote, so
        /// O'Neil becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        #endregion "Lado Cliente"

    }
}
