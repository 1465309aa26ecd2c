/*
 * Repository contract that adds one call returning the parameter set on top of generic CRUD.
 */
using Beltaro.Processar.Notas.Dados.DTO;
using Beltaro.Processar.Notas.Dados.Repositorio;

namespace Beltaro.Processar.Notas.Dados.Interfaces
{
    public interface IParametrosRepositorio : IRepositorioBase<ParametrosDto>
    {
        ParametrosDto ObterParametros();
    }
}
