/*
 * Tracks the pending Bloco X files and whether the PAF must be blocked. AnalisarPendencias
 * compares the latest RZ and EM pending counts with configured thresholds, sets a block flag per
 * type and the combined m_blnBloquearPAF, and may show a message. ObterPendencia chooses the next
 * file from m_lstArquivo by its SITUACAO and makes it current through SetArquivoAtual.
 * AtualizarPendencia copies return data into the list entry with the same ID_BLOCOX, and
 * LimparPendencia removes an entry and clears the current file if it was the one passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Beltaro.BlocoX.Models;
using Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX;

namespace Beltaro.BlocoX
{
    public partial class Main
    {
        /// <summary>
        /// Runs the same steps for RZ and then for EM; the blnExibirMensagem argument only controls
        /// the message, while the block flags are always recomputed.
        /// </summary>
        private void AnalisarPendencias(bool blnExibirMensagem, eTipoArquivo Contexto)
        {
            // A negative count matches neither this branch nor the zero branch, so the previous RZ
            // flag is left as it was.
            if (m_UltQtdePendenciasRZ > 0)
            {
                int intQtde = -1;
                int intAcao = 0;
                bool pbExibirMensagem = (blnExibirMensagem && (m_ContextoArq == eTipoArquivo.Todos || m_ContextoArq == eTipoArquivo.SohRZ));
                if (Contexto != eTipoArquivo.Todos)
                {
                    pbExibirMensagem = (blnExibirMensagem && (Contexto == eTipoArquivo.SohRZ || Contexto == eTipoArquivo.EspecificoRZ));
                }

                string strMensagem = "";
                if (m_lstMsgPendenciaRZ.Count() > 0)
                {
                    // Every threshold whose QTDE is at most the pending count overwrites the
                    // earlier pick, so the last match in list order wins; with thresholds 1, 5, 10
                    // in that order and 7 pending, the entry with QTDE 5 is chosen.
                    foreach (dynamic item in m_lstMsgPendenciaRZ)
                    {
                        if (m_UltQtdePendenciasRZ >= item.QTDE)
                        {
                            intQtde = item.QTDE;
                            intAcao = item.CONTEXTO;
                            intAcao = item.ACAO;
                            strMensagem = item.MENSAGEM;
                        }
                    }
                }

                // intQtde stays -1 when the list is empty or no threshold is reached, and then RZ
                // is not blocked.
                if (intQtde != -1)
                {
                    // ACAO 2 blocks the PAF, and ACAO 1 or 2 shows the message; any other action
                    // does neither.
                    if (intAcao == 2)
                    {
                        m_BloquearPAF_RZ = true;
                    }
                    else
                    {
                        m_BloquearPAF_RZ = false;
                    }

                    if ((intAcao == 1 || intAcao == 2) & pbExibirMensagem)
                    {
                        // The "<qtde>" placeholder receives the current count, and a literal
                        // backslash followed by n is turned into cstCRLF.
                        strMensagem = strMensagem.Replace("<qtde>", m_UltQtdePendenciasRZ.ToString());
                        strMensagem = strMensagem.Replace("\\n", cstCRLF);

                        //Exibir Msg
                        ListMessage(strMensagem);
                    }
                }
                else
                {
                    m_BloquearPAF_RZ = false;
                }
            }
            else if (m_UltQtdePendenciasRZ == 0)
            {
                m_BloquearPAF_RZ = false;
            }


            // EM uses the same rules as RZ, with its own count, threshold list and flag.
            if (m_UltQtdePendenciasEM > 0)
            {
                int intQtde = -1;
                int intAcao = 0;
                bool pbExibirMensagem = (blnExibirMensagem && (m_ContextoArq == eTipoArquivo.Todos || m_ContextoArq == eTipoArquivo.SohEM));
                if (Contexto != eTipoArquivo.Todos)
                {
                    pbExibirMensagem = (blnExibirMensagem && (Contexto == eTipoArquivo.SohEM || Contexto == eTipoArquivo.EspecificoEM));
                }

                string strMensagem = "";
                if (m_lstMsgPendenciaEM.Count() > 0)
                {
                    foreach (dynamic item in m_lstMsgPendenciaEM)
                    {
                        if (m_UltQtdePendenciasEM >= item.QTDE)
                        {
                            intQtde = item.QTDE;
                            intAcao = item.CONTEXTO;
                            intAcao = item.ACAO;
                            strMensagem = item.MENSAGEM;
                        }
                    }
                }

                if (intQtde != -1)
                {
                    if (intAcao == 2)
                    {
                        m_BloquearPAF_EM = true;
                    }
                    else
                    {
                        m_BloquearPAF_EM = false;
                    }

                    if ((intAcao == 1 || intAcao == 2) & pbExibirMensagem)
                    {
                        strMensagem = strMensagem.Replace("<qtde>", m_UltQtdePendenciasEM.ToString());
                        strMensagem = strMensagem.Replace("\\n", cstCRLF);

                        //Exibir Msg
                        ListMessage(strMensagem);
                    }
                }
                else
                {
                    m_BloquearPAF_EM = false;
                }
            }
            else if (m_UltQtdePendenciasEM == 0)
            {
                m_BloquearPAF_EM = false;
            }

            // The PAF is blocked when either file type requires it.
            if (m_BloquearPAF_RZ || m_BloquearPAF_EM)
            {
                m_blnBloquearPAF = true;
            }
            else
            {
                m_blnBloquearPAF = false;
            }
        }

        /// <summary>
        /// Makes the given file current; the list entry and the current file are the same object
        /// from here on.
        /// </summary>
        private void SetArquivoAtual(Md_BlocoXArquivo objArquivo)
        {
            m_objArquivoAtual = objArquivo;

            // Builds a ReducaoZ when TIPO_ARQUIVO is "RZ" and an Estoque for any other type, then
            // copies the server environment and the stored receipt into it.
            if (objArquivo.objArqBX == null)
            {
                //Arquivo já foi transmitido anteiormente. Instancia para Representar na classe
                if (m_objArquivoAtual.TIPO_ARQUIVO == "RZ")
                {
                    m_objArquivoAtual.objArqBX = new ReducaoZ("", m_objArquivoAtual.DATA_MES, true);
                }
                else
                {
                    m_objArquivoAtual.objArqBX = new Transmissao.PriviNia.TiposDeArquivoBlocoX.Estoque("", m_objArquivoAtual.DATA_MES, true);
                }
                m_objArquivoAtual.objArqBX.TipoAmbiente = m_objParamSvrBXdto.TipoAmbiente;
                m_objArquivoAtual.objArqBX.Recibo = objArquivo.RECIBO;
            }
        }

        /// <summary>
        /// Tries to remove by reference first; if the count did not change, it removes the first
        /// entry with the same ID_BLOCOX, so a separately loaded copy is still removed.
        /// </summary>
        private void LimparPendencia(Md_BlocoXArquivo objArquivo)
        {
            int intQtde = m_lstArquivo.Count;
            m_lstArquivo.Remove(objArquivo);
            if (intQtde == m_lstArquivo.Count)
            {
                foreach (Md_BlocoXArquivo obj in m_lstArquivo.ToList())
                {
                    if (obj.ID_BLOCOX == objArquivo.ID_BLOCOX)
                    {
                        m_lstArquivo.Remove(obj);
                        break;
                    }
                }
            }

            // Compares the object that was passed in, not the list entry that was removed, against
            // the current file.
            if (objArquivo == m_objArquivoAtual)
            {
                m_objArquivoAtual = null;
            }
        }

        /// <summary>
        /// Updates only the first entry with a matching ID_BLOCOX and does nothing when none
        /// matches.
        /// </summary>
        private void AtualizarPendencia(Md_BlocoXArquivo objArquivo)
        {
            foreach (Md_BlocoXArquivo item in m_lstArquivo.ToList())
            {
                if (item.ID_BLOCOX == objArquivo.ID_BLOCOX)
                {
                    item.COD_RET_SEFAZ = objArquivo.COD_RET_SEFAZ;
                    item.MSG_RET_SEFAZ = objArquivo.MSG_RET_SEFAZ;
                    item.RECIBO = objArquivo.RECIBO;
                    item.SITUACAO = objArquivo.SITUACAO;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true and sets the current file when a matching pending entry is found.
        /// </summary>
        private bool ObterPendencia(eTipoPendencia Tipo)
        {
            bool blnRetorno = false;
            Md_BlocoXArquivo objArqPendencia = null;

            // Entries with SITUACAO 999 are dropped from the list before the search.
            m_lstArquivo.RemoveAll(item => item.SITUACAO == 999);

            foreach (Md_BlocoXArquivo item in m_lstArquivo.ToList())
            {
                // The file already being processed is never picked again.
                if (item != m_objArquivoAtual)
                {
                    if ((Tipo == eTipoPendencia.AntesTransmitir && item.SITUACAO < 3) ||
                        (Tipo == eTipoPendencia.AntesConsultar && item.SITUACAO < 4) ||
                        (Tipo == eTipoPendencia.Consultar && item.SITUACAO == 4) ||
                        Tipo == eTipoPendencia.Todas)
                    {
                        // A matching entry not in SITUACAO 4 is taken at once. Among SITUACAO 4
                        // entries the one with the earliest MomentoUltAcessoSEFAZ is kept, but a
                        // later match in any other state replaces it; with AntesConsultar and a
                        // list of [state 4, state 2], the state 2 entry is chosen.
                        if (item.SITUACAO == 4)
                        {
                            if (objArqPendencia == null)
                            {
                                objArqPendencia = item;
                            }
                            else
                            {
                                if (objArqPendencia.MomentoUltAcessoSEFAZ > item.MomentoUltAcessoSEFAZ)
                                {
                                    objArqPendencia = item;
                                }
                            }
                        }
                        else
                        {
                            objArqPendencia = item;
                            break;
                        }
                    }
                }
            }
            // When nothing matched, the current file is left unchanged and false is returned.
            if (objArqPendencia != null)
            {
                SetArquivoAtual(objArqPendencia);
                blnRetorno = true;
            }
            return blnRetorno;
        }
    }
}
