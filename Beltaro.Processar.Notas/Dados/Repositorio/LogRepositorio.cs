using Beltaro.Processar.Notas.Dados.DTO;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    public class LogRepositorio : RepositorioBase<LogDTO>
    {
        public bool GravarLog(LogDTO logDto)
        {
            using (IDbConnection connection = new SqlConnection(AmbienteParametros.ConnectionString))
            {
                return connection.Execute(Queries.QueryGravarLog(), logDto) > 0;
            }
        }

        public override IEnumerable<LogDTO> GetAll()
        {
            throw new NotImplementedException();
        }

        public override LogDTO GetById(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Update(LogDTO entity)
        {
            throw new NotImplementedException();
        }

        public override bool Delete(object id)
        {
            throw new NotImplementedException();
        }

        public override bool Insert(LogDTO entity)
        {
            throw new NotImplementedException();
        }
    }
}
