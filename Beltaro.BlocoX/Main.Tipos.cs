/*
 * Declares the private state enums and the interruption record used by Main, plus the ConfigFile
 * settings holder that carries the connection details.
 */
using Beltaro.BlocoX.Properties;
using Beltaro.BlocoX.Util;
using System;
using System.Security.Authentication;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Beltaro.BlocoX
{
    public partial class Main
    {
        private enum eAcaoAtual
        {
            BlocoXNaoIniciado,
            IniciandoBlocoX,
            StandBy,
            GerandoArquivo,
            AssinandoArquivo,
            TransmitindoArquivo,
            ConsultandoArquivo,
            VerificandoPendencias,
            ProcessandoArquivo,
            EncerrandoBlocoX
        }
        private enum eInterrupStatus
        {
            SemSolicitacao,
            Solicitada,
            EmAtendimento,
            Atendida,
            Rejeitada
        }
        private enum eTipoArquivo
        {
            Nenhum = -1,
            Todos,
            SohRZ,
            SohEM,
            EspecificoEM,
            EspecificoRZ
        }
        private enum eTipoPendencia
        {
            /// <summary>
            /// Nenhum is set to 99 and Todas to 0, so AntesTransmitir is 1, AntesConsultar 2 and
            /// Consultar 3; inserting a member before them shifts those values.
            /// </summary>
            Nenhum = 99,
            Todas = 0,
            AntesTransmitir,
            AntesConsultar,
            Consultar
        }
        private enum eContextoOperacao
        {
            Normal,
            Recuperacao1,
            Recuperacao2
        }
        private enum eTipoSituacao
        {
            /// <summary>
            /// Only these two situation codes, 5 and 6, are named here.
            /// </summary>
            eSit_ErroGeracao = 5,
            eSit_GerarSucesso = 6
        }
        private static class EnumTipoExecucao
        {
            public const int ACBrLib = 1;
        }
        /// <summary>
        /// Groups a request status with its rejection reason and new context, the file being acted
        /// on, and the equipment counters; as a struct it is copied on assignment, so changes to a
        /// copy do not reach the original.
        /// </summary>
        private struct sInterrupcao
        {
            public eInterrupStatus Status;
            public string MotivoRejeicao;
            public eTipoArquivo NovoContextoProc;

            public eTipoArquivo TipoArquivo;
            public int IdArquivo;
            public int Situacao;

            public string IdEquipamento;
            public DateTime DataMes;
            public int CRO;
            public int CRZ;

            public bool ObrigaRegerar;
        }
    }
    public class ConfigFile
    {
        public InfoConexaoModel InfoConexao;
        public string CertSubject;
        public string CodigoFilial;
        public string CodigoFilialOld;
        public string CnpjFilial;
        public DateTime DataIniBX;
        public bool DataIniBXValida;
        public bool CertDb;
    }
}
