/*
 * Bridges view models and database entities by way of an EditEntityRepository. Writes use
 * AutoMapper to map a view model to the requested entity type and hand it to the repository. Reads
 * find the entity type registered for the view model type, then call the repository's generic All,
 * Find or Where on it by reflection and map the result back. The constructor registers the
 * mappings, so they exist before any method of an instance runs. Each read kind caches its closed
 * generic MethodInfo per view model type, so the reflection lookup happens once per view model
 * type per instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Transactions;
using AutoMapper;
using DependDB.Database;
using DependDB.Database.Repositories;
using DependDB.Web.Models;

namespace DependDB.Web
{
    /// <summary>
    /// Abstract; subclasses reach the repository's connection through the protected Db property.
    /// </summary>
    public abstract class MappingRepository : IMappingRepository
    {
        /// <summary>
        /// Each instance owns its own repository, and all reads and writes go through it.
        /// </summary>
        private readonly EditEntityRepository _repository = new EditEntityRepository();
        /// <summary>
        /// Runtime type of _repository, used to look up the generic methods by name.
        /// </summary>
        private readonly Type _repositoryType;

        /// <summary>
        /// View model type to the repository's All method closed over that view model's entity
        /// type; filled lazily.
        /// </summary>
        private readonly Dictionary<Type, MethodInfo> _allDictionary = new Dictionary<Type, MethodInfo>();
        private readonly Dictionary<Type, MethodInfo> _whereDictionary = new Dictionary<Type, MethodInfo>();
        private readonly Dictionary<Type, MethodInfo> _findDictionary = new Dictionary<Type, MethodInfo>(); 

        protected MappingRepository()
        {
            // Runs before any mapping or entity-type lookup in this instance.
            MappingConfig.RegisterMappings();
            _repositoryType = _repository.GetType();
        }

        protected DbConnection Db
        {
            get { return _repository.Db; }
        }

        /// <summary>
        /// The view model is mapped to TEntity before the repository is called, so a missing
        /// mapping throws before the database is touched.
        /// </summary>
        public void Insert<TEntity>(IViewModel viewModel) where TEntity : EntityBase<TEntity>
        {
            _repository.Insert(Mapper.Map<TEntity>(viewModel));
        }

        /// <summary>
        /// Returns the key the repository produced for the inserted entity.
        /// </summary>
        public TKey Insert<TEntity, TKey>(IViewModel viewModel) where TEntity : KeyedEntity<TEntity, TKey>
        {
            return _repository.Insert<TEntity, TKey>(Mapper.Map<TEntity>(viewModel));
        }

        public void Update<TEntity>(IViewModel viewModel) where TEntity : EntityBase<TEntity>
        {
            _repository.Update(Mapper.Map<TEntity>(viewModel));
        }

        public void Delete<TEntity>(IViewModel viewModel) where TEntity : EntityBase<TEntity>
        {
            _repository.Delete(Mapper.Map<TEntity>(viewModel));
        }

        public IEnumerable<TViewModel> All<TViewModel>() where TViewModel : IViewModel
        {
            // Reflection returns object, and AutoMapper maps it into a sequence of TViewModel.
            return Mapper.Map<IEnumerable<TViewModel>>(InvokeAllMethod<TViewModel>());
        }

        private object InvokeAllMethod<TViewModel>() where TViewModel : IViewModel
        {
            Type viewModelType = typeof (TViewModel);

            // On the first call for a view model type, close the repository's generic All over the
            // entity type registered for it; later calls reuse the cached MethodInfo.
            if (!_allDictionary.ContainsKey(viewModelType))
            {
                var entityType = MappingConfig.GetEntityTypeFor(viewModelType);
                // GetMethod by name alone throws AmbiguousMatchException if the repository has
                // more than one method named All.
                var method = _repositoryType.GetMethod("All").MakeGenericMethod(entityType);
                _allDictionary.Add(viewModelType, method);
            }

            return _allDictionary[viewModelType].Invoke(_repository, null);
        }

        public TViewModel Find<TViewModel>(object key) where TViewModel : IViewModel
        {
            return Mapper.Map<TViewModel>(InvokeFindMethod<TViewModel>(key));
        }

        private object InvokeFindMethod<TViewModel>(object key) where TViewModel : IViewModel
        {
            Type viewModelType = typeof(TViewModel);
            // A null key throws a NullReferenceException here, before the repository is reached.
            Type keyType = key.GetType();

            if (!_findDictionary.ContainsKey(viewModelType))
            {
                var entityType = MappingConfig.GetEntityTypeFor(viewModelType);
                // Closed over both the entity type and the key's runtime type; for example, an int
                // key gives Find with TEntity and int.
                MethodInfo method = _repositoryType.GetMethod("Find").MakeGenericMethod(entityType, keyType);
                _findDictionary.Add(viewModelType, method);
            }

            return _findDictionary[viewModelType].Invoke(_repository, new[] { key });
        }

        /// <summary>
        /// values is passed on unchanged; ProjectBranchViewModel, for instance, passes an anonymous
        /// object with ProjectId and Name.
        /// </summary>
        public IEnumerable<TViewModel> Where<TViewModel>(object values) where TViewModel : IViewModel
        {
            return Mapper.Map<IEnumerable<TViewModel>>(InvokeWhereMethod<TViewModel>(values));
        }

        private object InvokeWhereMethod<TViewModel>(object values) where TViewModel : IViewModel
        {
            Type viewModelType = typeof (TViewModel);

            if (!_whereDictionary.ContainsKey(viewModelType))
            {
                var entityType = MappingConfig.GetEntityTypeFor(viewModelType);
                MethodInfo method = _repositoryType.GetMethod("Where").MakeGenericMethod(entityType);
                _whereDictionary.Add(viewModelType, method);
            }

            return _whereDictionary[viewModelType].Invoke(_repository, new[] { values });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Snapshot isolation unless the caller asks otherwise; the caller owns the returned scope
        /// and must dispose it.
        /// </summary>
        public TransactionScope StartTransaction(IsolationLevel isolationLevel = IsolationLevel.Snapshot)
        {
            return _repository.StartTransaction(isolationLevel);
        }
    }
}
