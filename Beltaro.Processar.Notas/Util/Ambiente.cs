using System;
using System.Configuration;

namespace Beltaro.Processar.Notas.Util
{
    /// <summary>
    /// Ambiente do processamento, lido do arquivo de configuração do programa (Beltaro.Processar.Notas.exe.config).
    /// </summary>
    public class Ambiente
    {
        public string ConnectionString { get; set; }
        public string ConnectionStringEntity { get; set; }
        public string Codigofilial { get; set; }
        public string Terminal { get; set; }
        public int QtdeDiasPendencias { get; set; }

        /// <summary>
        /// Parâmetros lidos por ParametrosDto, para o IN (...) da consulta de parâmetros.
        /// </summary>
        public string ParametrosNota { get; } =
            "'IDENTIFICA_AMBIENTE_NFCE','IMPRESSORA_NFCE','IP_MIDE_CLIENT','IP_MIDE_CLIENT_CONTIG','IP_WS_NFE','PORTA_IP_MIDE_CLIENT','PORTA_IP_WS_NFE','VERSAO_LAYOUT_JSON_NFCE','VERSAO_LAYOUT_XML_NFE'";

        public Ambiente RetornaPropAmbiente()
        {
            var config = ConfigurationManager.AppSettings;
            return new Ambiente
            {
                ConnectionString = config["ConnectionString"],
                ConnectionStringEntity = config["ConnectionStringEntity"],
                Codigofilial = config["Codigofilial"],
                Terminal = config["Terminal"],
                QtdeDiasPendencias = Convert.ToInt32(config["QtdeDiasPendencias"])
            };
        }
    }
}
