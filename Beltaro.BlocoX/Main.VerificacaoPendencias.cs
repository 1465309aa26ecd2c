/*
 * Reads the pending BlocoX files for the current branch and equipment from the database and
 * refreshes the in-memory counters and file list. At startup, or once more than a day has passed
 * since the last full check, it calls a stored procedure that also looks for new pending files.
 * Otherwise it reads a table-valued function filtered by a type code. Counts come from the first
 * returned row. When requested, rows with a positive ID_BLOCOX replace m_lstArquivo. In Normal
 * operation the result then goes to AnalisarPendencias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace Beltaro.BlocoX
{
    public partial class Main
    {
        private void VerificarPendencias(
            Boolean blnExibirMensagem,
            eTipoArquivo Contexto,
            Boolean blnAtribuirPendencia = true
        )
        {
            GetTable cGetTable = new GetTable(_dadosAcesso);

            try
            {
                string strSql;
                bool blnProtegerSQL = false;
                // Example: if the last full check was yesterday at 08:00 and it is now 09:00
                // today, Now is past last check plus one day, so the procedure path is chosen.
                if
                (
                    m_AcaoAtual == eAcaoAtual.IniciandoBlocoX
                        || DateTime.Now > m_DataHoraUltVerNovasPendencias.AddDays(1)
                )
                {
                    blnProtegerSQL = true;
                }

                // Doubling single quotes keeps these values inside the SQL string literals they
                // are concatenated into; a null value becomes an empty string.
                string strCodigoFilialSql = (_dadosAcesso.strCodigoFilial ?? string.Empty).Replace("'", "''");
                string strIdEquipamentoSql = (_dadosAcesso.stIdEquipamento ?? string.Empty).Replace("'", "''");

                // In Recuperacao1 the procedure path is skipped even when it is due, and its
                // timestamp stays unchanged, so it remains due on later calls.
                if (blnProtegerSQL && m_ContextoOperacao != eContextoOperacao.Recuperacao1)
                {
                    strSql = "DBO.LX_LJ_VERIFICAR_BLOCOX '"
                        + strCodigoFilialSql + "'"
                        + ", '" + strIdEquipamentoSql + "'"
                        + ", '" + _dadosAcesso.dtInicio.ToString("yyyyMMdd") + "'"
                        + ", 1"
                        + ", " + ((int)m_ContextoArq).ToString()
                        + ", " + m_intDiasRZNaoPendencia.ToString()
                        + ", " + m_intDiasEMNaoPendencia.ToString()
                        + ", 0";

                    m_DataHoraUltVerNovasPendencias = DateTime.Now;
                }
                else
                {
                    int intTpForcado = m_ContextoArq == eTipoArquivo.SohEM ? 2
                        : m_ContextoArq == eTipoArquivo.SohRZ ? 1
                        : 0;

                    switch (Contexto)
                    {
                        case eTipoArquivo.Todos:
                            break;
                        case eTipoArquivo.EspecificoRZ:
                        case eTipoArquivo.SohRZ:
                            intTpForcado = 1;
                            break;
                        default:
                            intTpForcado = 2;
                            break;
                    }

                    strSql
                        = "SELECT * FROM DBO.FX_LJ_VERIFICAR_PENDENCIAS_BLOCOX("
                        + "'" + strCodigoFilialSql + "'"
                        + ", " + intTpForcado.ToString()
                        + ", '" + strIdEquipamentoSql + "'"
                        + ", " + m_intDiasRZNaoPendencia.ToString()
                        + ", " + m_intDiasEMNaoPendencia.ToString()
                        + ", 0)";
                }

                List<dynamic> lstPendencias =
                    cGetTable.LoadSelect(
                        strSql,
                        120 //tempo para executar a procedure de verificação de pendencias
                    );
                // This timestamp is only set after the query returns without throwing, whichever
                // path was used.
                m_DataHoraUltVerPendencias = DateTime.Now;

                if (lstPendencias.Count() > 0)
                {
                    // Only the first row's counts are read, and a negative value leaves the
                    // previous counter unchanged.
                    if (lstPendencias[0].QTDE_PENDENCIAS_EM >= 0)
                    {
                        m_UltQtdePendenciasEM = lstPendencias[0].QTDE_PENDENCIAS_EM;
                    }
                    if (lstPendencias[0].QTDE_PENDENCIAS_RZ >= 0)
                    {
                        m_UltQtdePendenciasRZ = lstPendencias[0].QTDE_PENDENCIAS_RZ;
                    }

                    if (blnAtribuirPendencia)
                    {
                        // The list is cleared only when rows came back, so an empty result keeps
                        // the old list. Rows with ID_BLOCOX of zero or less are not added.
                        m_lstArquivo.Clear();
                        foreach (var dados in lstPendencias)
                        {
                            if (dados.ID_BLOCOX > 0)
                            {
                                Models.Md_BlocoXArquivo ArquivoTemp
                                    = new Models.Md_BlocoXArquivo
                                    {
                                        ID_BLOCOX = dados.ID_BLOCOX,
                                        TIPO_ARQUIVO = dados.TIPO_ARQUIVO,
                                        SITUACAO = dados.SITUACAO,
                                        DATA_MES = dados.DATA_MES,
                                        ID_EQUIPAMENTO = dados.ID_EQUIPAMENTO,
                                        CRO = dados.CRO,
                                        CRZ = dados.CRZ,
                                        RECIBO = dados.RECIBO
                                    };
                                m_lstArquivo.Add(ArquivoTemp);
                            }
                        }

                        // A file that is already current is kept; otherwise the first pending file
                        // becomes current.
                        if (m_objArquivoAtual == null)
                        {
                            if (m_lstArquivo.Count > 0)
                            {
                                SetArquivoAtual(m_lstArquivo.First());
                            }
                        }
                    }

                    if (m_ContextoOperacao == eContextoOperacao.Normal)
                    {
                        AnalisarPendencias(blnExibirMensagem, Contexto);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the caller continues and only this message reports
                // the failure.
                ListMessage("Erro ao verificar pendências. " + ex.Message);
            }
        }
    }
}
