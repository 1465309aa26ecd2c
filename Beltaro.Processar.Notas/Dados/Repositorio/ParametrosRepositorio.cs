/*
 * Loads the note-processing parameters for the configured branch and terminal from
 * W_PARAMETROS_LOJA_TERMINAL into a ParametrosDto. Only ObterParametros is implemented; every
 * other repository member throws NotImplementedException.
 */
using Beltaro.Processar.Notas.Dados.DTO;
using Beltaro.Processar.Notas.Dados.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    public class ParametrosRepositorio : RepositorioBase<ParametrosDto>, IParametrosRepositorio
    {
        /// <summary>
        /// Returns an empty ParametrosDto when the query finds no rows, and otherwise one built
        /// from the rows read.
        /// </summary>
        public ParametrosDto ObterParametros()
        {
            var parametros = new ParametrosDto();

            using (SqlConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                // The IN list comes from AmbienteParametros.ParametrosNota and is placed into the
                // SQL as text, so it must already be a valid SQL value list; branch and terminal
                // go in as parameters. VALOR_ATUAL is never null here, since ISNULL turns null
                // into an empty string.
                SqlCommand command =
                    new SqlCommand(
                        string.Format(
                            "SELECT DISTINCT (PARAMETRO) , isnull(VALOR_ATUAL,'') VALOR_ATUAL FROM W_PARAMETROS_LOJA_TERMINAL WHERE PARAMETRO IN ({0})  AND CODIGO_FILIAL = @codigoFilial AND TERMINAL = @terminal ORDER BY PARAMETRO desc",
                            AmbienteParametros.ParametrosNota), connection);
                connection.Open();
                command.Parameters.AddWithValue("@codigoFilial", AmbienteParametros.Codigofilial);
                command.Parameters.AddWithValue("@terminal", AmbienteParametros.Terminal);
                SqlDataReader reader = command.ExecuteReader();
                DataTable tabela = new DataTable();
                // DataTable.Load runs only when rows exist, so the ParametrosDto(DataTable)
                // constructor is never given an empty table.
                if (reader.HasRows)
                {
                    tabela.Load(reader);
                    parametros = new ParametrosDto(tabela);
                }
                reader.Close();
                connection.Close();
            }
            return parametros;
        }

        public override IEnumerable<ParametrosDto> GetAll()
        {
            throw new NotImplementedException();
        }

        public override ParametrosDto GetById(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Update(ParametrosDto entity)
        {
            throw new NotImplementedException();
        }

        public override bool Delete(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Insert(ParametrosDto entity)
        {
            throw new NotImplementedException();
        }
    }
}
