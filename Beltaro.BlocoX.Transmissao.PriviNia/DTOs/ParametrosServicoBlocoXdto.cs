/*
 * Carries the web service settings for Bloco X transmission: the send and query URLs, company tax
 * number, certificate subject, state and environment, plus integer return and timing values. The
 * reader constructor sets defaults and then loads the string settings from the current row through
 * Completar. The environment is not read from the row, so it stays at Homologacao unless it is set
 * afterwards.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.Enums;
using System.Data;

namespace Beltaro.BlocoX.Transmissao.PriviNia.DTOs
{
    public class ParametrosServicoBlocoXdto
    {
        #region Constantes
        private const string const_strURLEnvioHomologacao
            = "http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx?op=Enviar";
        private const string const_strURLConsultaHomologacao
            = "http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx?op=Consultar";
        #endregion

        #region Atributos
        private string m_strURLEnvio;
        private string m_strURLConsulta;
        #endregion

        #region Propriedades
        public string UrlEnvio { get { return m_strURLEnvio; } set { m_strURLEnvio = value; } }

        /// <summary>
        /// The setter is private, so outside code can fill the query URL only through Completar.
        /// </summary>
        public string UrlConsulta { get { return m_strURLConsulta; } private set { m_strURLConsulta = value; } }

        public string Cnpj { get; set; }

        public string CertSubject { get; set; }

        public string UF { get; set; }

        public TipoAmbienteBlocoX TipoAmbiente { get; set; }

        private int m_ECodRetRecepcao;
        public int ECodRetRecepcao { get { return m_ECodRetRecepcao; } set { m_ECodRetRecepcao = value; } }

        private int m_ECodRetConsulta;
        public int ECodRetConsulta { get { return m_ECodRetConsulta; } set { m_ECodRetConsulta = value; } }

        private int m_ETempoRespostaConsulta;
        public int ETempoRespostaConsulta { get { return m_ETempoRespostaConsulta; } set { m_ETempoRespostaConsulta = value; } }

        private int m_ECodigoRetorno;
        /// <summary>
        /// Stores the absolute value of whatever is assigned: setting -7 stores 7. The constructors
        /// write the field directly and bypass this rule, so the initial -1 survives until the
        /// property is first assigned.
        /// </summary>
        public int ECodigoRetorno
        {
            get { return m_ECodigoRetorno; }
            set { m_ECodigoRetorno = (value < 0) ? value * -1 : value; }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public ParametrosServicoBlocoXdto()
        {
            // Starts with the environment at Homologacao and the return code at -1, a value the
            // property setter itself could never store.
            TipoAmbiente = TipoAmbienteBlocoX.Homologacao;
            m_ECodigoRetorno = -1;
            m_ECodRetRecepcao = 0;
            m_ECodRetConsulta = 0;
            m_ETempoRespostaConsulta = 180;
        }

        /// <summary>
        /// Inicializa a classe apartir de um DataReader de dados.
        /// </summary>
        /// <param name="dr"></param>
        public ParametrosServicoBlocoXdto(IDataReader dr)
        {
            TipoAmbiente = TipoAmbienteBlocoX.Homologacao;
            m_ECodigoRetorno = -1;
            m_ETempoRespostaConsulta = 180;

            Completar(dr);
        }
        #endregion

        /// <summary>
        /// Trims each value. The reader must be on a row and must expose all five named columns.
        /// </summary>
        public void Completar(IDataReader dr)
        {
            this.UrlEnvio = dr.GetString(dr.GetOrdinal("URL_ENVIO")).Trim();
            this.UrlConsulta = dr.GetString(dr.GetOrdinal("URL_CONSULTA")).Trim();
            this.Cnpj = dr.GetString(dr.GetOrdinal("CGC_CPF")).Trim();
            this.CertSubject = dr.GetString(dr.GetOrdinal("CERT_SUBJECT")).Trim();
            this.UF = dr.GetString(dr.GetOrdinal("UF")).Trim();
        }
    }
}
