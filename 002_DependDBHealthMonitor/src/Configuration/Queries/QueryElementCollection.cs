/*
 * Shared base for the query lists: entries are keyed by Name, built as T through the new()
 * constraint, and returned as T by the positional indexer. BasicMap lets children appear directly
 * under each subclass's ElementName.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries
{
    public abstract class QueryElementCollection<T> : ConfigurationElementCollection where T : QueryElement, new()
    {
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((QueryElement)element).Name;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        public T this[int i]
        {
            get { return (T)BaseGet(i); }
        }
    }
}
