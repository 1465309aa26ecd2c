using System.Collections.Generic;

namespace Beltaro.Processar.Notas.Dados.Interfaces
{
    /// <summary>
    /// TEntity must be a reference type. Ids are typed as object, so any key type compiles and a
    /// mismatch surfaces only in the implementation.
    /// </summary>
    public interface IRepositorioBase<TEntity> where TEntity : class
    {
        /// <summary>
        /// GetAll
        /// </summary>
        IEnumerable<TEntity> GetAll();

        /// <summary>
        /// Get Object by ID
        /// </summary>
        TEntity GetById(object id);


        /// <summary>
        /// Update Oject in Database
        /// </summary>
        bool Update(TEntity entity);

        /// <summary>
        /// Delete Object in Database
        /// </summary>
        bool Delete(object id);

        /// <summary>
        /// Save Object in Database
        /// </summary>
        bool Insert(TEntity entity);
    }
}
