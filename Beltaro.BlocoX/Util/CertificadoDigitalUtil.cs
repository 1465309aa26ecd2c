/*
 * Builds a branch's X509 certificate from what is stored in the database: the repository loads the
 * certificate record, two processor calls turn it into a base64 value, and that value is converted
 * into an X509Certificate2.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;
using Beltaro.BlocoX.Transmissao.PriviNia.DTO;

namespace Beltaro.BlocoX.Util
{
    public class CertificadoDigitalUtil
    {
        public static X509Certificate2 ConstruirCertificadoDigital(string sCodigoFilial, SqlConnection sqlConnection)
        {
            CertificadoDigitalDTO objCertificado = Beltaro.BlocoX.Repositorio.CertificadoDigitalRepositorio.ObterListaCadeiaDeCertificados(sCodigoFilial, sqlConnection, false);
            // A record without certificate data stops here with an exception, before the processor
            // calls that also use the connection.
            if (objCertificado.Certificado == null)
            {
                throw new Exception("Não existem certificados digitais importados no banco de dados para esta filial.");
            }

            string hashContrucao1 = string.Empty;
             string hashContrucao2 = string.Empty;
             string hashCert = string.Empty;
             // BuidInfo must run first, as its two outputs are the inputs VerificaChave turns into
             // hashCert.
             global::BlocoX.Utils.ProcessorClass.BuidInfo(objCertificado, out hashContrucao1, out hashContrucao2, sqlConnection);
             global::BlocoX.Utils.ProcessorClass.VerificaChave(hashContrucao1, hashContrucao2, out hashCert);
            return Beltaro.BlocoX.Transmissao.PriviNia.Resources.CertificadoDigital.RetornarCertificadoDigitalConvertidoDeBase64(hashCert, true);
        }
    }
}
