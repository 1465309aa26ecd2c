using System;

namespace Beltaro.BlocoX.Models
{
    /// <summary>
    /// Plain holder for one branch's digital certificate. Nothing here checks that
    /// Data_ini_validade precedes Data_fim_validade or that Inativo agrees with those dates.
    /// </summary>
    public class CertificadoDigitalModel
    {
        /// <summary>
        /// Atributo com o código da filial.
        /// </summary>
        public string Codigo_filial { get; set; }

        /// <summary>
        /// Atributo com o certificado em formato HEXA ou STRING.
        /// </summary>
        public string CertificadoCripto { get; set; }

        /// <summary>
        /// Atributo com a data de inicio da validade do certificado digital.
        /// </summary>
        public DateTime Data_ini_validade { get; set; }

        /// <summary>
        /// Atributo com a data de fim de validade do certificado digital.
        /// </summary>
        public DateTime Data_fim_validade { get; set; }

        /// <summary>
        /// Atributo marcador que irá informar se o certificado digital está inativo.
        /// </summary>
        public bool Inativo { get; set; }
    }
}
