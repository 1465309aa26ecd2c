/*
 * Supplies each repository with its SQL text source (Queries) and its environment settings
 * (AmbienteParametros), and declares the CRUD members that subclasses must override.
 */
using Beltaro.Processar.Notas.Dados.Interfaces;
using Beltaro.Processar.Notas.Util;
using System.Collections.Generic;

namespace Beltaro.Processar.Notas.Dados.Repositorio
{
    public abstract class RepositorioBase<TEntity> : IRepositorioBase<TEntity> where TEntity : class
    {
        public readonly QueriesRepositorio Queries;
        public readonly Ambiente AmbienteParametros = new Ambiente();
        protected RepositorioBase()
        {
            Queries = new QueriesRepositorio();
            // Replaces the field's default Ambiente with the one RetornaPropAmbiente returns, so
            // each repository instance loads its own settings when it is built.
            AmbienteParametros = AmbienteParametros.RetornaPropAmbiente();
        }
        public abstract IEnumerable<TEntity> GetAll();
        public abstract TEntity GetById(object id);
        public abstract bool Update(TEntity entity);
        public abstract bool Delete(object id);
        public abstract bool Insert(TEntity entity);
    }
}
