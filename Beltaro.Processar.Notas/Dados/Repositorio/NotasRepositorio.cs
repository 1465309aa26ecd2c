/*
 * Reads and updates fiscal note (NotaDTO) records in SQL Server through Dapper. It lists pending
 * notes, reads a note's latest status, and records the outcome of authorization, cancellation,
 * rejection and inutilization against the note. Notes are keyed by Codigo_filial, Nf_numero and
 * Serie_Nf. Every method opens its own SqlConnection from AmbienteParametros.ConnectionString and
 * takes its SQL text from the shared Queries object built in RepositorioBase, so both must be
 * ready before any call. Most update methods return false on null input and otherwise report
 * whether any row was affected.
 */
using Dapper;
using Beltaro.NFCe.FoxPro;
using Beltaro.Processar.Notas.Dados.DTO;
using Beltaro.Processar.Notas.Dados.Interfaces;
using Beltaro.Processar.Notas.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    using Beltaro.Processar.Notas.Dados.DTO;
    public class NotasRepositorio : RepositorioBase<NotaDTO>, INotasRepositorio
    {
        /// <summary>
        /// Returns the notes of the configured branch that are still pending, limited by the
        /// configured number of pending days; gives an empty list when nothing matches.
        /// </summary>
        public List<NotaDTO> ObterNotasPendentes()
        {
            using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                // The parameters sit in Dapper's positional slots (transaction null, buffered
                // true, timeout null), and the command runs as a stored procedure, so the text
                // from QueryConsultaNfsPendentes must be a procedure name and not a SELECT.
                return connection.Query<NotaDTO>(
                    Queries.QueryConsultaNfsPendentes(),
                    new
                    {
                        Codigo_filial = AmbienteParametros.Codigofilial,
                        diasPendencias = AmbienteParametros.QtdeDiasPendencias
                    },
                    null,
                    true,
                    null,
                    CommandType.StoredProcedure).ToList();
            }
        }

        public override IEnumerable<NotaDTO> GetAll()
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

        /// <summary>
        /// Runs the cleanup command from QueryLimpaRepositorio and returns true when it affected at
        /// least one row.
        /// </summary>
        public override bool Delete(object id)
        {
            using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                return connection.Execute(Queries.QueryLimpaRepositorio()) > 0;
            }
        }

        public override bool Insert(NotaDTO entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives the note's last status code as an int, or 0 when notaDto is null.
        /// </summary>
        public int ObterUltimoStatusNota(NotaDTO notaDto)
        {
            int result;
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    if (notaDto.Codigo_filial != null && notaDto.Nf_numero != null && notaDto.Serie_Nf != null)
                    {
                        parameters.Add("@Codigo_Filial", notaDto.Codigo_filial);
                    }
                    parameters.Add("@nf_numero", notaDto.Nf_numero);
                    parameters.Add("@serie_nf", notaDto.Serie_Nf);
                    // Single() throws when the query returns no row or more than one, so the note
                    // must exist exactly once for this key.
                    result = connection.Query<int>(Queries.QueryRetornaStatusNota(), parameters).Single();
                }
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Stores the SEFAZ return XML and its message type against the note key chaveNfe; returns
        /// false without touching the database when the XML or the key is null.
        /// </summary>
        public bool AtualizaRetornoSefazNfe(string xmlRetorno, string tipoMsg, string chaveNfe)
        {
            if (xmlRetorno != null && chaveNfe != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@mensagem", xmlRetorno);
                    parameters.Add("@tipoMsg", tipoMsg);
                    parameters.Add("@chaveNfe", chaveNfe);
                    return connection.Execute(Queries.QueryLxProcRetornoSefazNfe(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the EDI file record for the note's access key using its last status returned by
        /// the SEFAZ query; a null DTO gives false.
        /// </summary>
        public bool AtualizaEdiArquivo(NotaDTO notaDto)
        {
            bool result;
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    if (notaDto.Ult_Status_Ret_Consulta != null && notaDto.Chave_Nfe != null)
                    {
                        parameters.Add("@cStat", notaDto.Ult_Status_Ret_Consulta);
                    }
                    parameters.Add("@chaveNfe", notaDto.Chave_Nfe);
                    result = connection.Execute(Queries.QueryAtualizaEdiArquivo(), parameters) > 0;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Saves the authorization return XML onto the note identified by branch, number and
        /// series; a null DTO or null XmlRetorno gives false.
        /// </summary>
        public bool AtualizaXmlAutorizacaoNfe(NotaDTO notaDto)
        {
            if (notaDto != null && notaDto.XmlRetorno != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@XMLRETORNO", notaDto.XmlRetorno);
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaXmlRetornoNfe(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Marks a note as authorized, writing the protocol number and the return time taken from
        /// objRetorno, which must be a RetornoNFCe.
        /// </summary>
        public bool AtualizarStatusAutorizacao(NotaDTO notaDto, object objRetorno)
        {
            if (objRetorno != null && notaDto != null)
            {
                // A direct cast, so any other object type throws InvalidCastException instead of
                // returning false.
                RetornoNFCe retorno = (RetornoNFCe)objRetorno;
                var numProt = retorno.nProt;
                // Keeps only the first 19 characters, the date and time in the yyyy-MM-ddTHH:mm:ss
                // shape, dropping any trailing part such as a time zone offset; a shorter
                // dhRetorno makes Substring throw.
                var data = DateTime.Parse(retorno.dhRetorno.Substring(0, 19), CultureInfo.InvariantCulture);
                // The quoted separators keep '-' and ':' fixed whatever the current culture, and a
                // space replaces the 'T', giving a text such as 2000-01-01 00:00:00 for the query.
                var strDhRetorno = data.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@nProt", numProt);
                    parameters.Add("@strDhRetorno", strDhRetorno);
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusAutorizacao(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Marks a note as cancelled, using the same protocol and time handling as
        /// AtualizarStatusAutorizacao.
        /// </summary>
        public bool AtualizarStatusCancelamento(NotaDTO notaDto, object objRetorno)
        {
            if (objRetorno != null && notaDto != null)
            {
                RetornoNFCe retorno = (RetornoNFCe)objRetorno;
                var numProt = retorno.nProt;
                var data = DateTime.Parse(retorno.dhRetorno.Substring(0, 19), CultureInfo.InvariantCulture);
                var strDhRetorno = data.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@nProt", numProt);
                    parameters.Add("@strDhRetorno", strDhRetorno);
                    // Unlike the authorization update, the access key from the return object is
                    // passed as well.
                    parameters.Add("@chNFe", retorno.chNFe);
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusCancelamento(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the rejection status on the note for branch, number and series; false on a null DTO
        /// or when no row changes.
        /// </summary>
        public bool AtualizarStatusRejeicao(NotaDTO notaDto)
        {
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusRejeicao(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Records an inutilization (number voiding) for the note, with protocol, return time and
        /// access key taken from the RetornoNFCe return.
        /// </summary>
        public bool AtualizarStatusInutilizacao(NotaDTO notaDto, object objRetorno)
        {
            if (objRetorno != null && notaDto != null)
            {
                RetornoNFCe retorno = (RetornoNFCe)objRetorno;
                var numProt = retorno.nProt;
                var data = DateTime.Parse(retorno.dhRetorno.Substring(0, 19), CultureInfo.InvariantCulture);
                var strDhRetorno = data.ToString("yyyy'-'MM'-'dd HH':'mm':'ss");
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    // The reason sent with every inutilization is this fixed text, not a value
                    // from the caller.
                    parameters.Add("@MotivoCanc", "QUEBRA NA SEQUENCIA DE NUMERACAO EM FUNCAO DE PROBLEMAS TECNICOS.");
                    parameters.Add("@nProt", numProt);
                    parameters.Add("@strDhRetorno", strDhRetorno);
                    parameters.Add("@chNFe", retorno.chNFe);
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusInutilizacao(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the status for a rejected cancellation on the keyed note.
        /// </summary>
        public bool AtualizarStatusRejeicaoCanc(NotaDTO notaDto)
        {
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusRejeicaoCanc(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the status for a rejected inutilization on the keyed note.
        /// </summary>
        public bool AtualizarStatusRejeicaoInut(NotaDTO notaDto)
        {
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusRejeicaoInut(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the note in the state awaiting inutilization.
        /// </summary>
        public bool AtualizarStatusAguardInut(NotaDTO notaDto)
        {
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusAguardInut(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the note in the state awaiting cancellation.
        /// </summary>
        public bool AtualizarStatusAguardCanc(NotaDTO notaDto)
        {
            if (notaDto != null)
            {
                using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("@Codigo_filial", notaDto.Codigo_filial);
                    parameters.Add("@Nf_numero", notaDto.Nf_numero);
                    parameters.Add("@Serie_Nf", notaDto.Serie_Nf);
                    return connection.Execute(Queries.QueryAtualizaStatusAguardCanc(), parameters) > 0;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the full status row of the note as a NotaStatus, or null when the DTO is null.
        /// </summary>
        public NotaStatus ConsultaUltimoStatusNota(NotaDTO notaDto)
        {
            if (notaDto == null) return null;

            using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                // SingleOrDefault gives null when no row matches and throws when more than one
                // does.
                return connection.Query<NotaStatus>(
                    Queries.RetornaStatusNotaCompleto(),
                    new
                    {
                        Codigo_filial = notaDto.Codigo_filial,
                        Nf_numero = notaDto.Nf_numero,
                        Serie_Nf = notaDto.Serie_Nf
                    }).SingleOrDefault();
            }
        }

        /// <summary>
        /// Runs the cancel-invoice command for a note, but only when its status pair allows it;
        /// returns false for a null status or any other pair.
        /// </summary>
        public bool ExecLxCancelInvoice(NotaStatus notaStatus)
        {
            if (notaStatus == null) return false;

            // Today's local date as eight digits, yyyyMMdd, passed as @data.
            var data = DateTime.Now.ToString("yyyyMMdd");

            // The call goes ahead only when log_status_nfe is 0 and status_nfe is 49, 59 or 70;
            // for example status 59 with log 0 passes, while status 59 with log 1 returns false.
            if (!((notaStatus.status_nfe == 49 && notaStatus.log_status_nfe == 0) ||
                (notaStatus.status_nfe == 59 && notaStatus.log_status_nfe == 0) ||
                (notaStatus.status_nfe == 70 && notaStatus.log_status_nfe == 0)))
                return false;

            using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                var parameters = new DynamicParameters();
                parameters.Add("@codigoFilial", notaStatus.Codigo_filial);
                parameters.Add("@nfNumero", notaStatus.Nf_numero);
                parameters.Add("@serieNf", notaStatus.Serie_Nf);
                parameters.Add("@data", data);
                return connection.Execute(Queries.QueryLxCancelInvoice(), parameters) > 0;
            }
        }

    }
}
