/*
 * Starts the Bloco X engine and runs the handshake that lets a caller pause the timer to process
 * one chosen file. IniciarBlocoX builds the folders, a DadosAcesso and a database connection,
 * refreshes pendencies, then starts the timer. SolicitarInterrupcao and VerificarInterrupcao share
 * m_SInterrupt: the requester sets it to Solicitada, the timer side moves it to EmAtendimento and
 * then to Atendida or Rejeitada, and the requester puts it back to SemSolicitacao. Messages for
 * the user pile up in msgList through ListMessage, and MessagePdv hands them out one per call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Timers;
using Dapper;
using Beltaro.BlocoX.Models;
using Beltaro.BlocoX.Repositorio;
using Beltaro.BlocoX.Transmissao.PriviNia;
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using Beltaro.BlocoX.Transmissao.PriviNia.TiposDeArquivoBlocoX;

namespace Beltaro.BlocoX
{
	public partial class Main
	{
		/// <summary>
		/// Returns false only for problems in the first block (paths, folders, parameters). A
		/// failed database connection is logged and startup continues. Exceptions from
		/// AtualizarParametros or VerificarPendencias are rethrown to the caller.
		/// </summary>
		public bool IniciarBlocoX(bool bWindowsAutentication, string strUser, string strPassword,
			string strSource, string strCatalog, string strPathPriviNia, string strCodigoFilial,
			string strTerminal, string stIdEquipamento, string strVersaoApp, string strNumeroCredenciamento,
			DateTime dtINicio, int TipoArquivo, int BloqueioPAF = 0, bool CriarPendencias = true)
		{
			m_AcaoAtual = eAcaoAtual.IniciandoBlocoX;
			//Testando os paramentros de entrada
			try
			{
				//Criando a pasta pro LOG de erros..
				string strPathBeltaroLOG = strPathPriviNia.Trim();
				// Normalises the base path so that the sub-folders can be joined by plain
				// concatenation, for example "D:\Priv" becomes "D:\Priv\", then "D:\Priv\LOG\" and
				// "D:\Priv\BLOCOX\RECIBO\".
				if (!strPathBeltaroLOG.EndsWith(@"\"))
				{
					strPathBeltaroLOG = strPathBeltaroLOG + @"\";
				}

				var strPathLog = strPathBeltaroLOG + @"LOG\";
				if (!Directory.Exists(strPathLog))
				{
					Directory.CreateDirectory(strPathLog);
				}

				// The log path has to be set before the first RegistrarLog call below, which
				// writes to a file.
				m_objLog.PathArq = strPathBeltaroLOG + @"LOG\";


				var strPathBlocoX = strPathBeltaroLOG + @"BLOCOX\";
				if (!Directory.Exists(strPathBlocoX))
				{
					Directory.CreateDirectory(strPathBlocoX);
				}

				var strPathBlocoXRecibo = strPathBlocoX + @"RECIBO\";
				if (!Directory.Exists(strPathBlocoXRecibo))
				{
					Directory.CreateDirectory(strPathBlocoXRecibo);
				}

				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Iniciando Bloco X.");
				//Tipo de arquivo a processar
				if (TipoArquivo < 0 || TipoArquivo > 2)
				{
					// An out-of-range TipoArquivo is only reported and does not stop startup. None
					// of the switch cases match, so m_ContextoArq keeps whatever value it had
					// before.
					var msg = "Parâmetro TipoArquivo com conteúdo inválido (" + TipoArquivo + ").";
					ListMessage(msg);
				}

				switch (TipoArquivo)
				{
					case 0:
						m_ContextoArq = eTipoArquivo.Todos;
						break;
					case 1:
						m_ContextoArq = eTipoArquivo.SohRZ;
						break;
					case 2:
						m_ContextoArq = eTipoArquivo.SohEM;
						break;
				}

				//Tipo de processamento para bloqueio de interface
				switch ((eTipoArquivo) BloqueioPAF)
				{
					default:
						
						var msg = "Parâmetro BloqueioPAF com conteúdo inválido (" + BloqueioPAF + ").";
						ListMessage(msg);
						// This throw is caught by the catch just below. Startup then returns
						// false, and the message goes to the user a second time with the
						// connection-error prefix.
						throw new Exception(msg);
					case eTipoArquivo.Nenhum:
					case eTipoArquivo.Todos:
					case eTipoArquivo.SohRZ:
					case eTipoArquivo.SohEM:
						m_BloqueioPAF = (eTipoArquivo) BloqueioPAF;
						
						
						_dadosAcesso = new DadosAcesso()
						{
							strUser = strUser.Trim(),
							strPassword = strPassword.Trim(),
							strSource = strSource.Trim(),
							strCatalog = strCatalog.Trim(),
							PathPriviNia = strPathBeltaroLOG,
							strCodigoFilial = strCodigoFilial.Trim(),
							strTerminal = strTerminal.Trim(),
							stIdEquipamento = stIdEquipamento.Trim(),
							strVersaoApp = strVersaoApp.Trim(),
							strNumeroCredenciamento = strNumeroCredenciamento.Trim(),
							dtInicio = dtINicio,
							bWindowsAutentication = bWindowsAutentication,
							intTipoArquivo = TipoArquivo,
							PathBlocoX = strPathBlocoX,
							PathBlocoXRecibo = strPathBlocoXRecibo,
							objLog = m_objLog
						};
						// The log and the access data refer to each other, so the log can read
						// connection details later.
						m_objLog.objAcesso = _dadosAcesso;

						break;
				}
			}
			catch (Exception e)
			{
				var msg = "Erro nas informações de conexão. " + e.Message;
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.IniciarBXErro, msg);
				ListMessage(msg);
				return false;
			}

			try
			{
				var conexao = new ConexaoPriviNia(_dadosAcesso);
				var sqlConnection = conexao.Connection();
				_dadosAcesso.objCnx = sqlConnection;
				_dadosAcesso.objCnx.Open();
				var scriptSql = new ScriptsSQL();
				// The connection is opened before ExecutarScripts runs on it. The same open
				// connection stays in _dadosAcesso.objCnx for the rest of the engine.
				scriptSql.ExecutarScripts(_dadosAcesso.objCnx);
			}
			catch (Exception e)
			{
				var msg = "Erro ao tentar conectar com o banco de dados. " + e.Message;
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.IniciarBXErro, msg);
				ListMessage(msg);
			}


			//conexão com o banco de dados

			var objInfoCon = new InfoConexaoModel();

			objInfoCon.AW = bWindowsAutentication;
			objInfoCon.Usuario = strUser;
			objInfoCon.Senha = strPassword;
			objInfoCon.Servidor = strSource;
			objInfoCon.BD = strCatalog;
			// Copies the connection string and the live connection from _dadosAcesso, so this
			// model shares the same SqlConnection instance.
			objInfoCon.ConnectionString = _dadosAcesso.objCnx.ConnectionString;
			objInfoCon.objCon = _dadosAcesso.objCnx;

			try
			{
				//Criar pendencias no arquivos Pendencias BlocoX sobre os pendente de geração
				AtualizarParametros(CriarPendencias);
				// Refreshes the pendency list for the chosen file context before the timer starts,
				// so the first tick sees current data.
				VerificarPendencias(true, m_ContextoArq, true);
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso,
					"Processo assistido atualizou a lista de pendencias.");
			}
			catch (Exception e)
			{
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.IniciarBXErro, e.Message);
				throw e;
			}

			m_ContextoProc = eTipoArquivo.Todos;
			m_AcaoAtual = eAcaoAtual.StandBy;

			//Criando o Timer
			try
			{
				// With no current file the timer waits the normal interval, converted from seconds
				// to milliseconds (for example 60 gives 60000). With a file already pending the
				// first tick comes after one second.
				if (m_objArquivoAtual == null)
				{
					aTimer.Interval = m_IntervaloSegundos * 1000; //De h/s pra mls
				}
				else
				{
					aTimer.Interval = 1 * 1000; //Inicializar em 1s
				}

				aTimer.Elapsed += OnTimedEvent;
				aTimer.AutoReset = true;
				// This flag must be true before Enabled is set, so the first Elapsed event is
				// allowed to process.
				m_blnPodeProcTimer = true;
				aTimer.Enabled = true;
			}
			catch (Exception e)
			{
				var msg = "Erro ao iniciar temporizador. " + e.Message;
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.IniciarBXErro, msg);
				ListMessage(msg);
			}


			m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Bloco X iniciado.");
			return true;
		}

		/// <summary>
		/// Works as a first-in, first-out queue: each call removes and returns the oldest pending
		/// message. An empty list gives an empty string, so callers can poll until they get "".
		/// </summary>
		public string MessagePdv()
		{
			var _msg = "";
			if (msgList.Count() > 0)
			{
				_msg = msgList[0];
				msgList.Remove(_msg);
			}

			return _msg;
		}    

	/// <summary>
	/// Builds an independent copy of the access data with its own Log and its own opened
	/// connection, so work on the copy does not share objCnx with the main instance. If opening
	/// fails, the error is logged and the copy is still returned, with its connection unset or not
	/// open.
	/// </summary>
	private DadosAcesso CriarNovoDadosAcesso(DadosAcesso objDA)
	{
		var newObjL = new Log();
	
		var newObjDA = new DadosAcesso()
		{
			strUser = objDA.strUser,
			strPassword = objDA.strPassword,
			strSource = objDA.strSource,
			strCatalog = objDA.strCatalog,
			PathPriviNia = objDA.PathPriviNia,
			strCodigoFilial = objDA.strCodigoFilial,
			strTerminal = objDA.strTerminal,
			stIdEquipamento = objDA.stIdEquipamento,
			strVersaoApp = objDA.strVersaoApp,
			strNumeroCredenciamento = objDA.strNumeroCredenciamento,
			dtInicio = objDA.dtInicio,
			bWindowsAutentication = objDA.bWindowsAutentication,
			intTipoArquivo = objDA.intTipoArquivo,
			PathBlocoX = objDA.PathBlocoX,
			PathBlocoXRecibo = objDA.PathBlocoXRecibo,
			objLog = newObjL
		};
		// Links the new log to the copy, not to the original, so anything logged through the copy
		// uses the copy's data.
		newObjL.objAcesso = newObjDA;
		try
		{
			var conexao = new ConexaoPriviNia(newObjDA);
			var sqlConnection = conexao.Connection();
			newObjDA.objCnx = sqlConnection;
			newObjDA.objCnx.Open();
		}
		catch (Exception e)
		{
			var msg = "Erro ao criar cópia de objeto de dados de acesso. " + e.Message;
			m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.ControlarArquivosErro, msg);
			ListMessage(msg);
		}

		return newObjDA;
	}


    //Retorno de uma solicitação de processamento

    private void FinalizarSolicitacaoProc(Md_BlocoXArquivo objArquivo, eTipoArquivo Contexto)

    {
        var msg = "";

        // Only a successful generation produces a user message. The pendency refresh at the end
        // runs for every outcome.
        if (objArquivo.SITUACAO == (int) eTipoSituacao.eSit_GerarSucesso)

        {
            if (objArquivo.TIPO_ARQUIVO == "RZ")

            {
                // Fills the configured template. For example, "CRZ <crz> CRO <rzcro>\n" with CRZ
                // 15 and CRO 3 becomes "CRZ 15 CRO 3" followed by a real line break, because the
                // two-character sequence backslash-n is replaced by a newline.
                msg = m_strMensagemSucessoRZ.Replace("<rzdata>", objArquivo.DATA_MES.ToString("dd/MM/yyyy"))
                    .Replace("<rzcro>", objArquivo.CRO.ToString())
                    .Replace("<crz>", objArquivo.CRZ.ToString())
                    .Replace("\\n", "\n");
            }
            else

            {
                msg = m_strMensagemSucessoEM
                    .Replace("<emperiodo>", objArquivo.DATA_MES.ToString("dd/MM/yyyy"))
                    .Replace("\\n", "\n");
            }

            //Send message to user screen
            ListMessage(msg);
        }

        VerificarPendencias(true, Contexto, false);
    }


    //Aguardar resultado de uma interrupção
    private void AguardarUmArquivo(Md_BlocoXArquivo objArquivo, int TimeOut)

    {
        // Time is counted in whole seconds: ticks are 100 ns, so dividing by 10,000,000 gives
        // seconds.
        var InicioAgd = DateTime.Now.Ticks / 10000000;

        long Agora;

        // Spins without sleeping and reads m_objArquivoAtual and SITUACAO on every pass. The wait
        // ends early when the current file is replaced or reaches an error or success state.
        do

        {
            //Saia se arquivo foi alterado porque foi cancelado por outro contexto
            if (objArquivo != m_objArquivoAtual || objArquivo.SITUACAO == (int) eTipoSituacao.eSit_ErroGeracao ||
                objArquivo.SITUACAO == (int) eTipoSituacao.eSit_GerarSucesso)

                break;

            // Both readings are truncated to whole seconds, so the real wait is a little under
            // TimeOut. For example, with TimeOut 5 and a start at 10.9 s (InicioAgd 10), the loop
            // exits at 15.0 s, only 4.1 s later.
            Agora = DateTime.Now.Ticks / 10000000;
        } while (Agora - InicioAgd < TimeOut);
    }


    //Aguardar resultado de uma interrupção

    private void AguardarInterrupcao(int TimeOut)

    {
        long InicioAgd, Agora;
        var Acrescentado = false;

        InicioAgd = DateTime.Now.Ticks / 10000000;

        do

        {
            // Atendida and Rejeitada are the timer's answers. SemSolicitacao means the slot was
            // already released, so waiting longer would gain nothing.
            if (m_SInterrupt.Status == eInterrupStatus.Atendida ||
                m_SInterrupt.Status == eInterrupStatus.Rejeitada || m_SInterrupt.Status == eInterrupStatus.SemSolicitacao)

                break;

            // Once the timer shows it has started handling the request (EmAtendimento), the
            // deadline is pushed back by one second. This happens only once per wait.
            if (m_SInterrupt.Status == eInterrupStatus.EmAtendimento && !Acrescentado)

            {
                TimeOut += 1;

                Acrescentado = true;
            }

            Agora = DateTime.Now.Ticks / 10000000;
        } while (Agora - InicioAgd < TimeOut);
    }


    //Requisitar um pausamento de processamento ao timer

    private bool SolicitarInterrupcao(eTipoArquivo TipoProc, int Situacao, string IdEquipamento,
        DateTime DataMes, int CRO, int CRZ, int IdArquivo, bool ObrigaRegerar,
        bool MensagemUsuario = true)

    {
        // Returns true only when the timer side marked the request Atendida within the wait. Every
        // other path logs a message and, if MensagemUsuario is set, queues a message for the user.
        var ret = false;

        var Estah = false;

        var SMsg = "";

        var TipoMsg = Log.Ocorrencia.Generico;

        //Testa se há outro contexto de solicitação em processamento
        if (m_SInterrupt.Status == eInterrupStatus.SemSolicitacao)

        {
            switch (TipoProc)

            {
                //Processar UM arquivo específico 

                case eTipoArquivo.EspecificoRZ:

                    // A specific-file request is accepted unless the same kind of specific
                    // processing is already running. A request for all files of one type is
                    // accepted only while no specific processing is running.
                    Estah = m_ContextoProc != eTipoArquivo.EspecificoRZ;

                    break;

                case eTipoArquivo.EspecificoEM:

                    Estah = m_ContextoProc != eTipoArquivo.EspecificoEM;

                    break;

                case eTipoArquivo.SohRZ:

                case eTipoArquivo.SohEM:

                    //Processar TODOS os arquivos de um certo tipo

                    Estah = m_ContextoProc != eTipoArquivo.EspecificoRZ && m_ContextoProc != eTipoArquivo.EspecificoEM;

                    break;

                case eTipoArquivo.Todos:

                    //Nunca haverá um contexto dessa natureza

                    Estah = false;

                    break;
            }


            if (Estah)

            {
                //Concordar com nova ação
                m_SInterrupt.Status = eInterrupStatus.SemSolicitacao;
                //Armazentar parâmetros da solicitação
                m_SInterrupt.IdArquivo = IdArquivo;
                m_SInterrupt.Situacao = Situacao;
                m_SInterrupt.NovoContextoProc = TipoProc;
                // Specific and bulk requests are reduced to SohRZ or SohEM. VerificarInterrupcao
                // uses this value to choose between ReducaoZ and Estoque.
                m_SInterrupt.TipoArquivo = TipoProc == eTipoArquivo.EspecificoRZ || TipoProc == eTipoArquivo.SohRZ
                    ? eTipoArquivo.SohRZ
                    : eTipoArquivo.SohEM;
                m_SInterrupt.DataMes = DataMes;
                m_SInterrupt.ObrigaRegerar = ObrigaRegerar;
                // Only RZ files carry equipment, CRO and CRZ. For EM these are blanked so that
                // values left from an earlier request are not carried over.
                if (m_SInterrupt.TipoArquivo == eTipoArquivo.SohRZ)

                {
                    m_SInterrupt.IdEquipamento = IdEquipamento;
                    m_SInterrupt.CRO = CRO;
                    m_SInterrupt.CRZ = CRZ;
                }
                else

                {
                    m_SInterrupt.IdEquipamento = "";
                    m_SInterrupt.CRO = 0;
                    m_SInterrupt.CRZ = 0;
                }


                //Solicitar a interrupção do timer
                m_SInterrupt.Status = eInterrupStatus.Solicitada;

                //Acelerar temporizador                
                aTimer.Enabled = false;
                aTimer.Interval = 1000; //mls
                aTimer.Enabled = true;

                //Esperar termino ou rejeição da solicitação
                AguardarInterrupcao(5);

                //Analisar o resultado da solicitação
                if (m_SInterrupt.Status == eInterrupStatus.Atendida)

                {
                    ret = true;
                }
                else if (m_SInterrupt.Status == eInterrupStatus.Rejeitada)

                {
                    SMsg = "Interrupção rejeitada por "
                           + m_SInterrupt.MotivoRejeicao;

                    TipoMsg = Log.Ocorrencia.ControlarArquivosErro;
                }
                else if (m_SInterrupt.Status == eInterrupStatus.Solicitada ||
                         m_SInterrupt.Status == eInterrupStatus.EmAtendimento)

                {
                    SMsg = "Excedido tempo de espera.";

                    TipoMsg = Log.Ocorrencia.Generico;
                }
                else

                {
                    SMsg = "Status inexperado na solicitação de interrupção: "
                           + m_SInterrupt.Status + ".";

                    TipoMsg = Log.Ocorrencia.ControlarArquivosErro;
                }

                // Puts the shared slot back to idle whatever the outcome, so a later request is
                // not blocked by this one.
                m_SInterrupt.Status = eInterrupStatus.SemSolicitacao;
            }
            else

            {
                var estadoGeracao = "";


                try

                {
                    // When no current file exists, the property access throws. The empty catch
                    // leaves estadoGeracao empty, which selects the generic message.
                    estadoGeracao = m_objArquivoAtual.TIPO_ARQUIVO == "RZ" ? "Redução Z" : "Estoque Mensal";
                }
                catch (Exception)

                {
                }

                if (estadoGeracao.Length > 0)
                {
                    SMsg = $"Não foi possível interromper, pois existe uma geração ou transmissão de arquivo de {estadoGeracao} em andamento.";
                }
                else
                {
                    SMsg = "Não foi possível interromper, pois existe uma geração ou transmissão de arquivo em andamento.";
                }

                TipoMsg = Log.Ocorrencia.Generico;
            }
        }
        else

        {
            SMsg = "Já existe outra interrupção em tratamento.";

            TipoMsg = Log.Ocorrencia.Generico;
        }

        if (!ret)

        {
            //O destino da mensagem de log depende do contexto do arquivo

            Log.LogDestino Destino;

            // Messages tied to a real file record (id greater than 0) go to both log destinations.
            // Requests without a file are written to the log file only.
            if (IdArquivo > 0)

            {
                Destino = Log.LogDestino.Ambos;
            }
            else

            {
                Destino = Log.LogDestino.Arquivo;
            }


            m_objLog.RegistrarLog(Destino, TipoMsg, SMsg, IdArquivo);

            if (MensagemUsuario)

            {
                var msgRetorno = "Ação não realizada. Existem arquivo de ";
                var estadoGeracao = "";


                try

                {
                    estadoGeracao = m_objArquivoAtual.TIPO_ARQUIVO == "RZ"
                        ? "Redução Z"
                        : "Estoque Mensal";
                }
                catch (Exception)

                {
                }

                if (estadoGeracao.Length > 0)
                {
                    msgRetorno = $"Ação não realizada. Existe arquivo de {estadoGeracao} sendo gerado ou transmitido no momento.";
                }
                else
                {
                    msgRetorno = "Não foi possível realizar a operação.";
                }
                

                //Send message to user screen
                ListMessage(msgRetorno);
            }
        }

        return ret;
    }


    //Verificar pausamento pedido por algum contexto
    private bool VerificarInterrupcao()
    {
        var ret = false;

        if (m_SInterrupt.Status == eInterrupStatus.Solicitada)

        {
            //Sinalizar atendimento
            m_SInterrupt.Status = eInterrupStatus.EmAtendimento;

            //Limpar sinal de rejeição
            m_SInterrupt.MotivoRejeicao = "";

            try
            {
                
                Md_BlocoXArquivo objNovoArquivo = new Md_BlocoXArquivo();

                // Ids of zero or below are stored as 0.
                if (m_SInterrupt.IdArquivo > 0)

                {
                    objNovoArquivo.ID_BLOCOX = m_SInterrupt.IdArquivo;
                }
                else

                {
                    objNovoArquivo.ID_BLOCOX = 0;
                }

                if (m_SInterrupt.TipoArquivo == eTipoArquivo.SohEM)
                {
                    objNovoArquivo.TIPO_ARQUIVO = "EM";
                    objNovoArquivo.SITUACAO = m_SInterrupt.Situacao;
                    objNovoArquivo.ID_EQUIPAMENTO = "";
                    objNovoArquivo.DATA_MES = m_SInterrupt.DataMes;
                    objNovoArquivo.CRO = 0;
                    objNovoArquivo.CRZ = 0;
                    objNovoArquivo.OBRIGA_REGERAR = m_SInterrupt.ObrigaRegerar;
                    // Each new file gets its own ReducaoZ or Estoque object, built with an empty
                    // first argument and the requested period. The environment type is taken from
                    // the server parameters, so m_objParamSvrBXdto must already be loaded.
                    objNovoArquivo.objArqBX = new Estoque("",
                        objNovoArquivo.DATA_MES, true);
                    objNovoArquivo.objArqBX.TipoAmbiente = m_objParamSvrBXdto.TipoAmbiente;
                }
                else
                {
                    objNovoArquivo.TIPO_ARQUIVO = "RZ";
                    objNovoArquivo.SITUACAO = m_SInterrupt.Situacao;
                    objNovoArquivo.ID_EQUIPAMENTO = m_SInterrupt.IdEquipamento;
                    objNovoArquivo.DATA_MES = m_SInterrupt.DataMes;
                    objNovoArquivo.CRO = m_SInterrupt.CRO;
                    objNovoArquivo.CRZ = m_SInterrupt.CRZ;
                    objNovoArquivo.OBRIGA_REGERAR = m_SInterrupt.ObrigaRegerar;
                    objNovoArquivo.objArqBX = new ReducaoZ("",
                        objNovoArquivo.DATA_MES, true);
                    objNovoArquivo.objArqBX.TipoAmbiente = m_objParamSvrBXdto.TipoAmbiente;
                }


                //O processamento será em seguida de acordo com o contexto requerido
                m_ContextoProc = m_SInterrupt.NovoContextoProc;

                //Passar o novo arquivo para o Timer
                SetArquivoAtual(objNovoArquivo);

                m_SInterrupt.Status = eInterrupStatus.Atendida;

                ret = true;


                // Cleared after the request is accepted.
                m_blnPodeProcTimer = false;
            }
            catch (Exception e)
            {
                // Any failure while building the file turns into a rejection. Its message becomes
                // MotivoRejeicao, which SolicitarInterrupcao copies into its log text.
                m_SInterrupt.MotivoRejeicao = e.Message;

                m_SInterrupt.Status = eInterrupStatus.Rejeitada;

                m_objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.ControlarArquivosErro,
                    "Erro em interrupção: " + e.Message, m_SInterrupt.IdArquivo);
            }
        }
        else if (m_SInterrupt.Status == eInterrupStatus.EmAtendimento)

        {
            //Problemar no timer que não alterou o status para rejeitado

            m_SInterrupt.MotivoRejeicao = "Falha no processamento da interrupção.";

            m_SInterrupt.Status = eInterrupStatus.Rejeitada;

            m_objLog.RegistrarLog(Log.LogDestino.Ambos, Log.Ocorrencia.ControlarArquivosErro,
                m_SInterrupt.MotivoRejeicao, m_SInterrupt.IdArquivo);
        }
        m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso,
            "Processo assistido atualizou verifica interrupção. ");

        return ret;
    }
}
}
