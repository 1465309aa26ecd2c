/*
 * Drives the generation of Bloco X files for one branch (filial), exposed to COM clients through
 * an auto-dual class interface: Redução Z files per equipment and monthly stock (Estoque Mensal)
 * files. The constructor sets the timer interval, the environment type and the default state. Once
 * access data exists, AtualizarParametros loads URLs, the CNPJ, the certificate subject and
 * per-state messages from SQL Server. GerarUmArquivo and GerarArquivos first ask
 * SolicitarInterrupcao to pause timer work, then pass the selected Md_BlocoXArquivo to
 * GerarUmArquivoInterno and FinalizarSolicitacaoProc, and set m_blnPodeProcTimer back to true.
 * EncerrarBlocoX stops the timer and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using Beltaro.BlocoX.Transmissao.PriviNia.Resources;
using Beltaro.BlocoX.Repositorio;
using System.Linq;
using Beltaro.BlocoX.Transmissao.PriviNia;
using Beltaro.BlocoX.Models;

namespace Beltaro.BlocoX {
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public partial class Main {

		#region "Classes próprias da aplicação"

		const string cstServidor			= "[SERVIDOR]";
		const string cstBD						= "[BD]";
		const string cstUsuario				= "[USUARIO]";
		const string cstSenha					= "[SENHA]";
		const string cstAW						= "[AW]";
		const string cstConString		    	= "[CONSTR]";
		const string cstCertSubject				= "[CERTSUB]";
		const string cstCodigoFilial			= "[CODIGOFILIAL]";
		const string cstDataIniBX				= "[DATAINIBX]";
		const string cstCertDb					= "[CERTDB]";
		const string cstCRLF					= "\r\n";
		/// <summary>
		/// Set by SetarTipoAmbiente; true unless the marker file marks a non-production
		/// environment.
		/// </summary>
		bool m_AmbienteProducao;

		/// <summary>
		/// These counters are static, so all instances share them, and every new Main resets
		/// lngExecucoesTimer to 0.
		/// </summary>
		static long lngExecucoesTimer;
		static long lngExecutarTimer;
		static bool m_blnPodeProcTimer;
		/// <summary>
		/// Static and reassigned by every constructor, so the last instance created decides which
		/// Log all instances and finalizers write to.
		/// </summary>
		static Log m_objLog;

		Beltaro.BlocoX.Transmissao.PriviNia.ServicoBlocoX m_objServicoBX;
		/// <summary>
		/// Computed once in the constructor from IntervaloSegundos: RZ is 30 + 10 = 40 and EM is 60
		/// + 10 = 70. Changing IntervaloSegundos later does not recompute them.
		/// </summary>
		int m_intTimeoutAposGerarRZ;
		int m_intTimeoutAposGerarEM;
		Beltaro.BlocoX.Transmissao.PriviNia.DTOs.ParametrosServicoBlocoXdto m_objParamSvrBXdto;
		/// <summary>
		/// Filled by AtualizarParametros only in the Normal context; otherwise they keep their
		/// previous value, which is null before the first load.
		/// </summary>
		List<object> m_lstMsgPendenciaRZ;
		List<object> m_lstMsgPendenciaEM;
		string m_strMensagemSucessoRZ;
		string m_strMensagemSucessoEM;
		/// <summary>
		/// Zero when no configuration row with code 3 exists for the state.
		/// </summary>
		int m_intDiasRZNaoPendencia;
		int m_intDiasEMNaoPendencia;
		sInterrupcao m_SInterrupt;
		/// <summary>
		/// File currently held by a generation request; IdArquivoAtual reads it, and GerarArquivos
		/// clears it before searching.
		/// </summary>
		Md_BlocoXArquivo m_objArquivoAtual;
		bool blnExecutandoEventoTimer;
		eContextoOperacao m_ContextoOperacao;
		eTipoArquivo m_ContextoArq;
		eTipoArquivo m_ContextoProc;
		eTipoArquivo m_BloqueioPAF;
		int m_UltQtdePendenciasRZ;
		int m_UltQtdePendenciasEM;
		bool m_BloquearPAF_RZ;
		bool m_BloquearPAF_EM;
		eAcaoAtual m_AcaoAtual;
		List<Md_BlocoXArquivo> m_lstArquivo;
		DateTime m_DataHoraUltVerNovasPendencias;
		DateTime m_DataHoraUltVerPendencias;
		bool m_ValidarAntesTransmitir;
		int m_IntervaloMinVerificaBD;
		int m_IntervaloConsulta;
		int m_SituacaoUltArquivo;
		bool m_blnBloquearPAF;
		int m_IntervaloSegundos;
		int m_ECodigoRetorno;
		int m_ETipo;
		bool bUsaCertDb;

		private bool ProcessoEstoqueBloqueado { get; set; }

		public bool ValidarSchemaAntesTransmitir {
			get { return m_ValidarSchemaAntesTransmitir; }
			set { m_ValidarSchemaAntesTransmitir = value; }
		}
		
		public bool ValidarAntesTransmitir { get { return m_ValidarAntesTransmitir; } set { m_ValidarAntesTransmitir = value; } }
		/// <summary>
		/// Zero when the list is null, so COM callers never see an exception here.
		/// </summary>
		public int QtdeArquivosFilaProcessamento {
			get {
				int intCR = 0;
				
				if (m_lstArquivo != null) {
					intCR = m_lstArquivo.Count();
				}

				return intCR;
			}
		}

        public int IntervaloMinVerificaBD { get { return m_IntervaloMinVerificaBD; } set { m_IntervaloMinVerificaBD = value; } } //30
        public int IntervaloConsulta { get { return m_IntervaloConsulta; } set { m_IntervaloConsulta = value; } } //60
		/// <summary>
		/// 0 means no file is held at the moment.
		/// </summary>
		public int IdArquivoAtual { get { return m_objArquivoAtual == null ? 0 : m_objArquivoAtual.ID_BLOCOX; } }
		public int AcaoAtual { get { return (int)m_AcaoAtual; } }
		public int SituacaoUltArquivo { get { return m_SituacaoUltArquivo; } }
		public int TimeoutAposGerarArquivo { get; set; } //-1 = Calcula automaticamente o valor ideal.
		public bool BloquearPAF { get { return m_blnBloquearPAF; } }
		/// <summary>
		/// -1 signals that access data has not been set up yet.
		/// </summary>
		public int TipoArquivo { get { return _dadosAcesso == null ? -1 : _dadosAcesso.intTipoArquivo; } }
		public string StrConnectionString { get; set; }
		public int IntervaloSegundos {
			get { return m_IntervaloSegundos; }
			set {
				m_IntervaloSegundos = value;
				// Converts seconds to milliseconds, for example 10 becomes 10000. This works from
				// the constructor because the aTimer field initializer runs before the constructor
				// body.
				aTimer.Interval= m_IntervaloSegundos * 1000;
			}
		}
        public int ECodigoRetorno
        {
            get
            {
                return this.m_ECodigoRetorno;
            }
            set
            {
                this.m_ECodigoRetorno = value;
                // Before AtualizarParametros creates the DTO, only the field is stored;
                // AtualizarParametros later copies it into the DTO, but only in homologation.
                if (this.m_objParamSvrBXdto != null)
                {
                    this.m_objParamSvrBXdto.ECodigoRetorno = this.m_ECodigoRetorno;
                }
            }
        }
        public int ETipo
        {
            get
            {
                return this.m_ETipo;
            }
            set
            {
                // Accepts only 0 or 3, and only before access data exists. Setting 3 beforehand
                // gives 3; setting 1, or any value after initialization, keeps the old value.
                this.m_ETipo = ((this._dadosAcesso == null) && ((value == 0) || (value == 3))) ? value : this.m_ETipo;
            }
        }
		public string ExecucaoEventoTimer { get; set; }

		private DadosAcesso _dadosAcesso { get; set; }
        private ConfigFile ConfigFile { get; set; }
		public string CertSubject { get; set; }
		/// <summary>
		/// Static helper replaced by each constructor and shared by ObterCertificados across
		/// instances.
		/// </summary>
		private static Beltaro.BlocoX.Transmissao.PriviNia.Resources.CertificadoDigital CertificadoDigital { get; set; }

		/// <summary>
		/// Writes are ignored once access data exists; after that point the message keeps its last
		/// value.
		/// </summary>
		public string Info { get { return m_strInfo; } set { m_strInfo = _dadosAcesso == null ? value : m_strInfo; } } //Mensagens eventuais para o operator
		#endregion

		private System.Timers.Timer aTimer = new System.Timers.Timer();
		Bloqueio bloqueio = new Bloqueio();
		private bool m_ValidarSchemaAntesTransmitir = true;
		private string m_strInfo = "";
        public bool UsaCertDb { get { return bUsaCertDb; } set { bUsaCertDb = value; } }

        #region "Construtores e Finalizadores


		public Main() {
            #region Inicialização de variáveis estáticas
            this.ConfigFile = new ConfigFile()
            {
                InfoConexao = new InfoConexaoModel()
            };
            CertificadoDigital = new Beltaro.BlocoX.Transmissao.PriviNia.Resources.CertificadoDigital();
            m_objLog = new Log();
            #endregion
            
            #region Inicialização de variáveis globais
            // Assigned through the property so the timer interval is set as well.
            IntervaloSegundos = 10; //10s / 60s = 1 / 6 de minuto
            ExecucaoEventoTimer = "";
            lngExecucoesTimer = 0;
            // Writes the field directly, bypassing the ETipo setter's restriction.
            m_ETipo = SetarTipoAmbiente();
            m_blnPodeProcTimer = false;
            // The DTO is still null here, so only the field changes.
            ECodigoRetorno = 1;
            m_blnBloquearPAF = false;
            m_objArquivoAtual = null;
            blnExecutandoEventoTimer = false;
            m_ContextoArq = eTipoArquivo.Todos;
            m_ContextoOperacao = eContextoOperacao.Normal;
            m_BloqueioPAF = eTipoArquivo.Todos;
            m_AcaoAtual = eAcaoAtual.BlocoXNaoIniciado;
            m_intTimeoutAposGerarEM = 60 + IntervaloSegundos;
            m_intTimeoutAposGerarRZ = 30 + IntervaloSegundos;
            TimeoutAposGerarArquivo = -1;
            CertSubject = "";
            m_IntervaloConsulta = 60;
            m_lstArquivo = new System.Collections.Generic.List<Md_BlocoXArquivo>();
            m_DataHoraUltVerNovasPendencias = DateTime.MinValue;
            m_IntervaloMinVerificaBD = 30;
            m_DataHoraUltVerPendencias = DateTime.MinValue;
            bUsaCertDb = true;
            #endregion
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at an unpredictable time, and uses the
        /// static log shared by all instances.
        /// </summary>
        ~Main()
        {
            if (m_objLog != null)
            {
                m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.Aviso, "Bloco X encerrado.");
            }
        }
        #endregion

        #region "Métodos Públicos"

        public int SetarTipoAmbiente()
        {
            // The marker file BX.lnx is looked up in the directory of the executing assembly, not
            // the working directory.
            string strArquivoAmbiente = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BX.lnx");
            m_AmbienteProducao = true;
            if (System.IO.File.Exists(strArquivoAmbiente))
            {
                // Requires the whole file text to match exactly; any other content, including a
                // trailing newline, keeps production.
                if (System.IO.File.ReadAllText(strArquivoAmbiente) == "4030l06@XNIL")
                {
                    m_AmbienteProducao = false;
                }
            }

            // 3 means non-production and 0 means production; AtualizarParametros maps 0 to
            // Producao and every other value to Homologacao.
            if (!m_AmbienteProducao)
            {
                return 3;
            }
            else
            {
                return 0;
            }
        }

		public string ObterCertificados(string strFiltro, bool blnValido) {
			return CertificadoDigital.ObterCertificados(strFiltro, blnValido);
		}

		public string ObterCertificadosDoBanco(string codigoFilial) {
			// Dereferences _dadosAcesso, so access data must exist. A null or zero-length
			// certificate is returned as "".
			Transmissao.PriviNia.DTO.CertificadoDigitalDTO certificado = CertificadoDigitalRepositorio.ObterListaCadeiaDeCertificados(codigoFilial, _dadosAcesso.objCnx, false);
			if (certificado.Certificado == null || certificado.Certificado.Length == 0) {
				return "";
			}
			return certificado.Certificado;
		}

		/// <summary>
		/// Returns the ID_BLOCOX of the requested file. It returns 0 when SolicitarInterrupcao
		/// refuses the request or when an exception occurs before the ID is read.
		/// </summary>
		public int GerarUmArquivo(Int32 Tipo, DateTime Referencia, Int32 CRZ, Int32 CRO, string IdEquipamento,
						   		  bool blnForcaGerar = false, bool blnPermiteVazio = false ) {
			
			string		strOperacao = "";
			int         intRetorno      = 0;
			Md_BlocoXArquivo BlocoX = null;
			
			// Each validation below writes to the file log and passes the same text to
			// ListMessage.
			if (_dadosAcesso == null) {
				string strMensagem = "Bloco X não iniciado.";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			if (Tipo != 1 && Tipo != 2) {
				string strMensagem = "Parâmetro Tipo (" + Tipo.ToString() + ") com conteúdo inválido.";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			// A context type of 0 accepts either file type. For example, context 1 with Tipo 2 is
			// reported as invalid.
			if (_dadosAcesso.intTipoArquivo != 0 && _dadosAcesso.intTipoArquivo != Tipo) {
				string strMensagem = "Parâmetro Tipo (" + Tipo.ToString() + ") com conteúdo inválido para o contexto (" + _dadosAcesso.intTipoArquivo.ToString() + ").";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			// Tipo 1 is Redução Z, which is tied to a specific equipment.
			if (Tipo == 1 && IdEquipamento.Length == 0) { //Se RZ
				string strMensagem = "Parâmetro IdEquipamento é obrigatório quando Tipo = 1.";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			//Solicita a interrupção para os eventos do Timer.
			if (SolicitarInterrupcao(Tipo == 1 ? eTipoArquivo.EspecificoRZ : eTipoArquivo.EspecificoEM, 0, IdEquipamento, Referencia, CRO, CRZ, 0, blnForcaGerar, true)) {
				
				try {
					// Reads m_objArquivoAtual right after a granted request, so it relies on that
					// field being set at this point. The file is pinned to this request and takes
					// the caller's permission for empty files.
					m_objArquivoAtual.PermiteTrocarArquivo = false;
					m_objArquivoAtual.PermiteGerarVazio = blnPermiteVazio;
					
					// The local reference keeps the same object for ID_BLOCOX and SITUACAO after
					// FinalizarSolicitacaoProc, whatever m_objArquivoAtual holds by then.
					BlocoX = m_objArquivoAtual;
					
					strOperacao = "gerar um arquivo";
					eTipoArquivo eTipo = Tipo == 1 ? eTipoArquivo.EspecificoRZ : eTipoArquivo.EspecificoEM;
					m_ContextoProc = eTipo;
					m_AcaoAtual = eAcaoAtual.GerandoArquivo;
					bool blnGerou = GerarUmArquivoInterno(m_objArquivoAtual);
					// The ID is taken even when generation reports false.
					intRetorno = BlocoX.ID_BLOCOX;
					if (blnGerou) {
						m_AcaoAtual = eAcaoAtual.ProcessandoArquivo;
					}
					// Called whether or not generation succeeded; only m_AcaoAtual depends on
					// blnGerou.
					FinalizarSolicitacaoProc(BlocoX, eTipo);
					m_SituacaoUltArquivo = BlocoX.SITUACAO;
				}
				catch (Exception ex) {
					// Prefixes the failing step when one was set.
					string strMensagem = strOperacao.Length > 0 ? "Erro ao " + strOperacao + ". " + ex.Message : ex.Message;
					m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
					ListMessage(strMensagem);
				}
				
				// Reached only when the request was granted, including after an exception.
				m_blnPodeProcTimer = true;
			}
			
			return intRetorno;
		}
		
		/// <summary>
		/// Returns true when the request is granted, whether or not a pending file exists. It
		/// returns false when the request is refused or an exception is thrown.
		/// </summary>
		public bool GerarArquivos(Int32 Tipo) {
			string		strOperacao = "";
			bool        blnRetorno  = false;
			eTipoArquivo		eTipo;
			
			if (_dadosAcesso == null) {
				string strMensagem = "Bloco X não iniciado.";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			if (Tipo != 1 && Tipo != 2) {
				string strMensagem = "Parâmetro Tipo (" + Tipo.ToString() + ") com conteúdo inválido.";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			if (_dadosAcesso.intTipoArquivo != 0 && _dadosAcesso.intTipoArquivo != Tipo) {
				string strMensagem = "Parâmetro Tipo (" + Tipo.ToString() + ") com conteúdo inválido para o contexto (" + _dadosAcesso.intTipoArquivo.ToString() + ").";
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem);
			}
			
			//Solicita a interrupção para os eventos do Timer.
			try {
				strOperacao = "verificar pendências";
				// Uses the SohRZ/SohEM filters instead of the Especifico values, because no
				// particular file is targeted here.
				eTipo = Tipo == 1 ? eTipoArquivo.SohRZ : eTipoArquivo.SohEM;
				if (SolicitarInterrupcao(eTipo, 0, "", DateTime.Now, 0, 0, 0, false, true)) {
					m_objArquivoAtual = null; //Contexto de propósito geral: não importa o arquivo pendente, apenas o primeiro que atenda aos demais critérios de filtro
					// The null check below relies on VerificarPendencias leaving the first
					// matching pending file in m_objArquivoAtual.
					VerificarPendencias(false, eTipo, true);
					if (m_objArquivoAtual != null) { //Encontrou algum arquivo pendente
						Md_BlocoXArquivo BlocoX = m_objArquivoAtual;
						m_ContextoProc = eTipo;
						m_AcaoAtual = eAcaoAtual.GerandoArquivo;
						GerarUmArquivoInterno(m_objArquivoAtual);
						// Unlike GerarUmArquivo, this ignores the result of GerarUmArquivoInterno
						// and always moves to ProcessandoArquivo.
						m_AcaoAtual = eAcaoAtual.ProcessandoArquivo;
						FinalizarSolicitacaoProc(BlocoX, eTipo);
						blnRetorno = true;
					}
					else {
						ListMessage("Não existem arquivos de " + (Tipo == 1 ? "Redução Z" : "Estoque Mensal") + " pendentes ou em condições de serem gerados.");
						blnRetorno = true;
					}
				}
			}
			catch (Exception ex) {
				string strMensagem = strOperacao.Length > 0 ? "Erro ao " + strOperacao + ". " + ex.Message : ex.Message;
				m_objLog.RegistrarLog(Log.LogDestino.Arquivo, Log.Ocorrencia.GerarArqErro, strMensagem);
				ListMessage(strMensagem );
			}
			
			// Set unconditionally, even when the request was refused or failed.
			m_blnPodeProcTimer = true;
			return blnRetorno;
		}
		
		/// <summary>
		/// Loads transmission parameters and per-state messages. strOperacao is updated before each
		/// stage, so the catch message names the stage that failed.
		/// </summary>
		public void AtualizarParametros(bool CriarPendencias) {
			string strOperacao = "carregar configurações";
			
			if (this.m_objParamSvrBXdto == null) {
				// Created lazily and reused, so values filled by earlier calls persist.
				m_objParamSvrBXdto = new Beltaro.BlocoX.Transmissao.PriviNia.DTOs.ParametrosServicoBlocoXdto();
			}
			
			m_objParamSvrBXdto.TipoAmbiente = this.ETipo == 0 ? 
                Beltaro.BlocoX.Transmissao.PriviNia.Enums.TipoAmbienteBlocoX.Producao : 
                Beltaro.BlocoX.Transmissao.PriviNia.Enums.TipoAmbienteBlocoX.Homologacao;
            
            // The return code is passed on only in homologation.
            if (m_objParamSvrBXdto.TipoAmbiente == Transmissao.PriviNia.Enums.TipoAmbienteBlocoX.Homologacao)
            {
				m_objParamSvrBXdto.ECodigoRetorno = this.ECodigoRetorno;
			}
			
			try {

				GetTable objTable = new GetTable(_dadosAcesso);
				
				strOperacao = "carregar configurações de URLs, CNPJ e certificado digital";

                // Joins the branch to its registry entry by name, then to the active Bloco X
                // configuration for that state; the certificate subject comes from a database
                // function.
                string strSQL = "SELECT CONFIG_BLOCOX.URL_ENVIO, CONFIG_BLOCOX.URL_CONSULTA, CLIFOR.CGC_CPF, " +
                                "       CLIFOR.UF, DBO.FX_LJ_OBTER_ECNPJ_A1(@CodigoFilial) AS CERT_SUBJECT " +
                                " FROM DBO.LOJAS_VAREJO (NOLOCK) LOJA " +
                                " INNER JOIN DBO.CADASTRO_CLI_FOR(NOLOCK) CLIFOR " +
                                " ON LOJA.FILIAL = CLIFOR.NOME_CLIFOR " +
                                " INNER JOIN DBO.LX_CONFIG_BLOCOX CONFIG_BLOCOX " +
                                " ON CONFIG_BLOCOX.UF = CLIFOR.UF " +
                                " WHERE LOJA.CODIGO_FILIAL = @CodigoFilial AND CONFIG_BLOCOX.INATIVO = 0 ";

				SqlCommand objSel = new SqlCommand(strSQL, _dadosAcesso.objCnx);
				objSel.Parameters.AddWithValue("@CodigoFilial", _dadosAcesso.strCodigoFilial);
				using (SqlDataReader objReader = objSel.ExecuteReader()) {
					// Completar is called once per returned row. Zero rows leave the DTO fields
					// unchanged.
					while (objReader.Read()) {
						m_objParamSvrBXdto.Completar(objReader);
					}
				}
				
				// A non-empty CertSubject set by the caller overrides the value read from the
				// database.
				if (CertSubject.Length > 0)
					m_objParamSvrBXdto.CertSubject = CertSubject;

				// Must run before the branch below, which depends on m_ContextoOperacao.
				ObterContextoOperacao(CriarPendencias);
				
				if (m_ContextoOperacao == eContextoOperacao.Normal) {
					strOperacao = "configurações de mensagens";
					// A null UF becomes empty, and single quotes are doubled to keep the SQL
					// string literal well-formed.
					string strUF = (m_objParamSvrBXdto.UF ?? "").Replace("'", "''");
					// Results are read per code: code 1 gives MENSAGEM (success text), code 2
					// gives the pending-message list, and code 3 gives QTDE (days). The last
					// argument selects RZ or EM.
					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 1, 'RZ')";
					List<dynamic> objMsgSucesso = objTable.LoadSelect(strSQL, -1);
					// The default text keeps the <rzdata>, <rzcro> and <crz> tokens.
					if (objMsgSucesso.Count == 0)
						m_strMensagemSucessoRZ = "Arquivo com Informações da Redução Z do PAF-ECF transmitido com sucesso.\n" +
												"Data: <rzdata>, CRO: <rzcro>, CRZ: <crz>.";
					else
						m_strMensagemSucessoRZ = objMsgSucesso[0].MENSAGEM;
						
					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 2, 'RZ')";
					// Stored even when empty; the empty case is only reported.
					m_lstMsgPendenciaRZ = objTable.LoadSelect(strSQL, -1);
					if (m_lstMsgPendenciaRZ.Count == 0)
						ListMessage("Não encontrou informações sobre mensagens de pendência de Redução Z.");
						
					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 3, 'RZ')";
					objMsgSucesso = objTable.LoadSelect(strSQL, -1);
					if (objMsgSucesso.Count == 0)
						m_intDiasRZNaoPendencia = 0;
					else
						m_intDiasRZNaoPendencia = objMsgSucesso[0].QTDE;
						
					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 1, 'EM')";
					objMsgSucesso = objTable.LoadSelect(strSQL, -1);
					if (objMsgSucesso.Count == 0)
						m_strMensagemSucessoEM = "Arquivo com Informações do Estoque Mensal do Estabelecimento transmitido com sucesso.\n" +
												"Período: <emperiodo>.";
					else
						m_strMensagemSucessoEM = objMsgSucesso[0].MENSAGEM;

					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 2, 'EM')";
					m_lstMsgPendenciaEM = objTable.LoadSelect(strSQL, -1);
					if (m_lstMsgPendenciaEM.Count == 0)
						ListMessage("Não encontrou informações sobre mensagens de pendência de Estoque Mensal.");
						
					strSQL = "SELECT * FROM DBO.FX_LJ_OBTER_CONFIG_BLOCOX_MENSAGEM('" + strUF + "', 3, 'EM')";
					objMsgSucesso = objTable.LoadSelect(strSQL, -1);
					if (objMsgSucesso.Count == 0)
						m_intDiasEMNaoPendencia = 0;
					else
						m_intDiasEMNaoPendencia = objMsgSucesso[0].QTDE;
				}
				else {
					// Outside the Normal context, defaults are used without querying, and the
					// pending-message lists are left as they were.
					m_strMensagemSucessoRZ = "Arquivo com Informações da Redução Z do PAF-ECF transmitido com sucesso.\n" +
											"Data: <rzdata>, CRO: <rzcro>, CRZ: <crz>.";
					m_intDiasRZNaoPendencia = 0;
					m_strMensagemSucessoEM = "Arquivo com Informações do Estoque Mensal do Estabelecimento transmitido com sucesso.\n" +
											"Período: <emperiodo>.";
					m_intDiasEMNaoPendencia = 0;
				}
			}
			catch (Exception ex) {
				string strMensagem = "Não foi possível " + strOperacao + ". " + ex.Message;
				// Failures here only go to ListMessage and are not written to the file log.
				ListMessage(strMensagem);
			}
		}

		public void EncerrarBlocoX() {
			// The timer is disabled before the state changes and the connection closes.
			aTimer.Enabled = false;
			m_AcaoAtual = eAcaoAtual.EncerrandoBlocoX;
			m_ContextoArq = eTipoArquivo.Nenhum;
			// Dereferences _dadosAcesso, so this needs access data to have been set up.
			_dadosAcesso.objCnx.Close();
		}

		#endregion
	}
}
