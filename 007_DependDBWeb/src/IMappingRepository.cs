/*
 * Declares repository operations that work with view models instead of entities. Writes take an
 * IViewModel and name the entity type to map it onto. Reads name the view model type they should
 * produce.
 */
using DependDB.Database;
using DependDB.Database.Repositories;
using DependDB.Web.Models;
using System.Collections.Generic;
using System.Web;

namespace DependDB.Web
{
    public interface IMappingRepository : IEntityRepository
    {
        void Insert<TEntity>(IViewModel viewModel)
            where TEntity : EntityBase<TEntity>;

        /// <summary>
        /// This overload applies to keyed entities and returns a value of the entity's key type
        /// TKey.
        /// </summary>
        TKey Insert<TEntity, TKey>(IViewModel viewModel)
            where TEntity : KeyedEntity<TEntity, TKey>;

        void Update<TEntity>(IViewModel viewModel)
            where TEntity : EntityBase<TEntity>;

        void Delete<TEntity>(IViewModel viewModel)
            where TEntity : EntityBase<TEntity>;

        IEnumerable<TViewModel> All<TViewModel>()
            where TViewModel : IViewModel;
     
        TViewModel Find<TViewModel>(object key)
            where TViewModel : IViewModel;

        IEnumerable<TViewModel> Where<TViewModel>(object values)
            where TViewModel : IViewModel;        
    }
}
