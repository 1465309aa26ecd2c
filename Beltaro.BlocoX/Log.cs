/*
 * Records events as a row in LJ_BLOCOX_LOG_ENVIO_RETORNO through GetTable, as a line written by
 * ArqLog, or both. The database path runs only when IdBlocoX is above zero and objAcesso and its
 * objCnx are set. Every other case, and any database failure, falls back to the file. Codes from
 * Ocorrencia are stored by number in the table and by name in the file.
 */
using System;
using Beltaro.BlocoX.Transmissao.PriviNia.Util;

namespace Beltaro.BlocoX
{
    class Log
    {
        public enum LogDestino
        {
            BD,
            Arquivo,
            Ambos
        }

        public enum Ocorrencia
        {
            Generico,
            BD,
            RetSEFAZaguardando,
            RetSEFAZok,
            RetSEFAZerro,
            RetSEFAZdesconhecido,
            RegerarArquivo,
            AssinaturaErro,
            TransmissaoErro,
            ParametroErro,
            GravarLog,
            Aviso,
            GerarArqErro,
            IniciarBXErro,
            ControlarArquivosErro
        }

        /// <summary>
        /// Must be assigned for database logging; while it is null, everything goes to the file.
        /// </summary>
        public DadosAcesso objAcesso { get; set; }
        private ArqLog m_ArqLog;
        /// <summary>
        /// Delegates straight to the ArqLog created in the constructor.
        /// </summary>
        public string PathArq
        {
            get { return m_ArqLog.PathArq; }
            set { m_ArqLog.PathArq = value; }
        }

        public Log()
        {
            m_ArqLog = new ArqLog();
        }

        /// <summary>
        /// Registrar o log seja em tabela ou em arquivo.
        /// </summary>
        /// <param name="Destino">Destino do Log, tabela, arquivo ou os dois.</param>
        /// <param name="CodOcorrencia">Referente a enum Ocorrencia</param>
        /// <param name="Descricao">Descrição do Log</param>
        /// <param name="IdBlocoX">Refente ao Id do bloco no banco de dados; quando ZERO loga apenas no arquivo</param>
        public void RegistrarLog(LogDestino Destino, Ocorrencia CodOcorrencia, string Descricao, int IdBlocoX = 0)
        {
            bool bVaiComplementarArquivo = false;
            string strMsgErro = "";

            try
            {
                // For example, Destino Arquivo or IdBlocoX 0 writes only to the file, whatever
                // objAcesso holds.
                if (IdBlocoX > 0 && (Destino == LogDestino.BD || Destino == LogDestino.Ambos))
                {
                    if (objAcesso != null)
                    {
                        if (objAcesso.objCnx != null)
                        {
                            GetTable objCon = new GetTable(objAcesso);
                            // Single quotes are doubled because the values are placed straight
                            // into SQL text, so d'agua becomes d''agua.
                            string descricao = Descricao.Replace("'", "''");
                            string codigoFilial = (objAcesso.strCodigoFilial ?? "").Replace("'", "''");
                            string query =
                                "INSERT INTO DBO.LJ_BLOCOX_LOG_ENVIO_RETORNO (ID_BLOCOX, CODIGO_FILIAL, COD_OCORRENCIA, DATA_HORA, DESCRICAO, DATA_PARA_TRANSFERENCIA) " +
                                " VALUES (" + IdBlocoX + ",'" + codigoFilial + "', " + CodOcorrencia.ToString("d") +
                                ", GETDATE(),'" + descricao + "', GETDATE())";
                            objCon.LoadInsert(query);

                            // After a successful insert, only Ambos also writes the file.
                            bVaiComplementarArquivo = (Destino == LogDestino.Ambos);
                        }
                        else
                            bVaiComplementarArquivo = true;
                    }
                    else
                        bVaiComplementarArquivo = true;
                }
                else
                    bVaiComplementarArquivo = true;
            }
            catch (Exception ex)
            {
                // Any failure here, including a null Descricao or an exception from LoadInsert,
                // adds this second file line after the event line.
                strMsgErro = "CO[" + Ocorrencia.GravarLog.ToString() + "] Erro ao gravar log no banco de dados." + ex.Message;
                bVaiComplementarArquivo = true;
            }

            if (bVaiComplementarArquivo)
                m_ArqLog.GravarArquivo("CO[" + CodOcorrencia.ToString() + "] " + Descricao);

            if (strMsgErro.Length > 0)
                m_ArqLog.GravarArquivo(strMsgErro);
        }
    }
}
