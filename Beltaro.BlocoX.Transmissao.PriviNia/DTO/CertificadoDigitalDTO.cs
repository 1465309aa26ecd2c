/*
 * Holds one digital certificate row: the certificate text, branch code, validity window, inactive
 * flag and transfer date. The reader constructor fills every property through Completar. With the
 * parameterless constructor, Certificado stays null unless Completar is called later.
 */
using System;
using System.Data;

namespace Beltaro.BlocoX.Transmissao.PriviNia.DTO
{
    public class CertificadoDigitalDTO
    {
        public int ID { get; set; }
        public string CODIGO_FILIAL { get; set; }
        public DateTime DATA_INI_VALIDADE { get; set; }
        public DateTime DATA_FIM_VALIDADE { get; set; }
        public bool INATIVO { get; set; }
        public DateTime DATA_PARA_TRANSFERENCIA { get; set; }

        public string Certificado { get; private set; }

        public CertificadoDigitalDTO(IDataReader dataReader)
        {
            Completar(dataReader);
        }

        public CertificadoDigitalDTO() { }

        /// <summary>
        /// Looks up each column by name with GetOrdinal, so the column order in the query does not
        /// matter, but every listed column must exist. The reader must already be positioned on a
        /// row.
        /// </summary>
        public void Completar(IDataReader dataReader)
        {
            this.Certificado = dataReader.GetString(dataReader.GetOrdinal("CERTIFICADO"));
            this.ID = dataReader.GetInt32(dataReader.GetOrdinal("ID"));
            this.CODIGO_FILIAL = dataReader.GetString(dataReader.GetOrdinal("CODIGO_FILIAL"));
            this.DATA_INI_VALIDADE = dataReader.GetDateTime(dataReader.GetOrdinal("DATA_INI_VALIDADE"));
            this.DATA_FIM_VALIDADE = dataReader.GetDateTime(dataReader.GetOrdinal("DATA_FIM_VALIDADE"));
            this.INATIVO = dataReader.GetBoolean(dataReader.GetOrdinal("INATIVO"));
            this.DATA_PARA_TRANSFERENCIA = dataReader.GetDateTime(dataReader.GetOrdinal("DATA_PARA_TRANSFERENCIA"));
        }
    }
}
