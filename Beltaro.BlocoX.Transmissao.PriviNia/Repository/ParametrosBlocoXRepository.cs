/*
 * Loads one branch's Bloco X parameters from SQL Server. It opens a connection from the given
 * string, runs QueriesRepository's parameter query with @CodigoFilial bound, and builds a
 * ParametrosServicoBlocoXdto from the reader.
 */
using Beltaro.BlocoX.Transmissao.PriviNia.DTOs;
using System;
using System.Data.SqlClient;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Repository
{
    public static class ParametrosBlocoXRepository
    {
        public static ParametrosServicoBlocoXdto BuscarParametrosBlocoX(string codigoFilial, string connectionString)
        {
            // Default result: when no row matches, this empty DTO is returned as it is.
            ParametrosServicoBlocoXdto parametrosServico = new ParametrosServicoBlocoXdto();
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand comando = new SqlCommand(QueriesRepository.QuerieBuscarParametrosBlocoX(), conn))
                {
                    conn.Open();

                    comando.Parameters.AddWithValue("@CodigoFilial", codigoFilial);

                    SqlDataReader leitor = comando.ExecuteReader();

                    // Each row replaces the previous DTO, so if the joins yield several rows the
                    // last one read is returned.
                    while (leitor.Read())
                    {
                        parametrosServico = new ParametrosServicoBlocoXdto(leitor);
                    }
                    leitor.Close();
                    conn.Close();
                }

            }
            catch (System.IO.IOException)
            {
                throw new Exception();
            }

            return parametrosServico;
        }
    }
}
