using DependDB.Database;
using DependDB.Database.Entities;

namespace DependDB.Receiver
{
    /// <summary>
    /// The local half of the repository: lookups in what this instance has already inserted,
    /// selected or preloaded, before the database is asked.
    /// </summary>
    public partial class ReceiverEntityRepository
    {
        private T FindLocal<T>(T entity) where T : EntityBase<T>
        {
            LocalStopwatch.Start();
            LocalLookupCounter++;
            try
            {
                // Dependency types are all preloaded by name.
                var dependencyType = entity as DependencyTypeEntity;
                if (dependencyType != null)
                {
                    DependencyTypeEntity cached;
                    return _dependencyTypeCache.TryGetValue(dependencyType.Name, out cached) ? cached as T : null;
                }

                // The stored parts of the analyzed assemblies are preloaded per assembly.
                var dependencyPart = entity as DependencyPartEntity;
                EntityBaseKeyedCollection<DependencyPartEntity> parts;
                if (dependencyPart != null && _dependencyPartCache != null
                    && _dependencyPartCache.TryGetValue(dependencyPart.Assembly, out parts) && parts.Contains(dependencyPart))
                {
                    return parts[dependencyPart] as T;
                }

                EntityBaseKeyedCollection<IEntityBase> inserted = GetInsertContainer<T>();
                if (inserted.Contains(entity))
                {
                    return (T)inserted[entity];
                }

                EntityBaseKeyedCollection<IEntityBase> selected = GetSelectContainer<T>();
                return selected.Contains(entity) ? (T)selected[entity] : null;
            }
            finally
            {
                LocalStopwatch.Stop();
            }
        }
    }
}
