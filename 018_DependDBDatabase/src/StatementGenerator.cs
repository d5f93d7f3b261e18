/*
 * Builds SQL text for entity types by reflection. The table name is the type name with "Entity"
 * removed, the columns come from DbTypeHelper's key and non-key properties, and each parameter is
 * named @ plus its property name. Each generic method only forwards to its Type overload. The
 * texts for select-by-id, insert, update, delete and select-where are built once per type and then
 * reused from a concurrent dictionary, while select-all is rebuilt on every call. Inserts for
 * keyed types also return the new id in the same batch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DependDB.Database
{
    public static class StatementGenerator
    {
        // Concurrent, since repositories on several threads share these caches.
        private static readonly ConcurrentDictionary<Type, string> s_selectCache = new ConcurrentDictionary<Type, string>();
        private static readonly ConcurrentDictionary<Type, string> s_insertCache = new ConcurrentDictionary<Type, string>();
        private static readonly ConcurrentDictionary<Type, string> s_updateCache = new ConcurrentDictionary<Type, string>();
        private static readonly ConcurrentDictionary<Type, string> s_deleteCache = new ConcurrentDictionary<Type, string>();

        private static readonly ConcurrentDictionary<Tuple<Type, Type>, string> s_selectWhereCache =
            new ConcurrentDictionary<Tuple<Type, Type>, string>();

        private static string GetTableName(Type type)
        {
            // Every occurrence is removed, so TypeEntity gives Type, and a name with "Entity" in
            // the middle loses that part as well.
            return type.Name.Replace("Entity", "");
        }

        public static string GenerateSelectById<TEntity, TKey>()
            where TEntity : KeyedEntity<TEntity, TKey>
        {
            return GenerateSelectById(typeof (TEntity));
        }

        public static string GenerateSelectById(Type entityType)
        {
            // Two threads can both miss and both build the text. TryAdd keeps whichever comes
            // first, and both texts are the same for one type.
            if (!s_selectCache.ContainsKey(entityType))
            {
                s_selectCache.TryAdd(entityType, GenerateSelectByIdInternal(entityType));
            }

            return s_selectCache[entityType];
        }

        private static string GenerateSelectByIdInternal(Type entityType)
        {
            // The column is always named id here, whatever the key property is called.
            return string.Format("SELECT * FROM {0} WHERE id = @Id", GetTableName(entityType));
        }

        public static string GenerateSelectAll<TEntity>()
            where TEntity : EntityBase<TEntity>
        {
            return GenerateSelectAll(typeof (TEntity));
        }

        public static string GenerateSelectAll(Type entityType)
        {
            return string.Format("SELECT * FROM {0}", GetTableName(entityType));
        }

        public static string GenerateInsert<T>()
            where T : EntityBase<T>
        {
            return GenerateInsert(typeof (T));
        }

        public static string GenerateInsert(Type type)
        {
            if (!s_insertCache.ContainsKey(type))
            {
                s_insertCache.TryAdd(type, GenerateInsertInternal(type));
            }

            return s_insertCache[type];
        }

        private static string GenerateInsertInternal(Type type)
        {
            // The two loops below walk this same sequence, so the column list and the parameter
            // list come out in the same order.
            var nonKeyProperties = DbTypeHelper.GetDbNonKeyProperties(type);
            var key = DbTypeHelper.GetDbKeyProperty(type);
            var sb = new StringBuilder();

            sb.AppendFormat("INSERT INTO {0} (", GetTableName(type));
            foreach (var property in nonKeyProperties)
            {
                sb.Append(property.Name);
                sb.Append(",");
            }
            // This drops the trailing comma. For a type X with properties A and B the text becomes
            // INSERT INTO X (A,B) VALUES (@A,@B);
            sb.Remove(sb.Length - 1, 1);
            sb.Append(") VALUES (");
            foreach (var property in nonKeyProperties)
            {
                sb.Append("@");
                sb.Append(property.Name);
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append(");");
            // Only a type with a key property gets SELECT lastval(); appended, so that running the
            // batch yields the generated id.
            if (key != null)
            {
                sb.Append("SELECT lastval();");
            }

            return sb.ToString();
        }

        public static string GenerateUpdate<T>()
            where T : EntityBase<T>
        {
            return GenerateUpdate(typeof (T));
        }

        public static string GenerateUpdate(Type type)
        {
            if (!s_updateCache.ContainsKey(type))
            {
                s_updateCache.TryAdd(type, GenerateUpdateInternal(type));
            }

            return s_updateCache[type];
        }

        private static string GenerateUpdateInternal(Type type)
        {
            var nonKeyProperties = DbTypeHelper.GetDbNonKeyProperties(type);
            var key = DbTypeHelper.GetDbKeyProperty(type);

            // A type with no non-key columns gets null instead of an UPDATE with an empty SET
            // list, and that null is cached like any other text.
            if (!nonKeyProperties.Any())
            {
                return null;
            }

            var sb = new StringBuilder();
            sb.AppendFormat("UPDATE {0} SET ", GetTableName(type));
            foreach (var property in nonKeyProperties)
            {
                sb.AppendFormat("{0} = @{0}, ", property.Name);
            }
            // This strips the final ", ". For columns A and B with key K the text reads UPDATE X
            // SET A = @A, B = @B WHERE K = @K ;
            sb.Remove(sb.Length - 2, 2);
            sb.Append(" WHERE ");
            if (key != null)
            {
                sb.AppendFormat("{0} = @{0} ", key.Name);
            }
            sb.Append(";");

            return sb.ToString();
        }

        public static string GenerateDelete<T>()
            where T : EntityBase<T>
        {
            return GenerateDelete(typeof (T));
        }

        public static string GenerateDelete(Type type)
        {
            if (!s_deleteCache.ContainsKey(type))
            {
                s_deleteCache.TryAdd(type, GenerateDeleteInternal(type));
            }

            return s_deleteCache[type];
        }

        private static string GenerateDeleteInternal(Type type)
        {
            var key = DbTypeHelper.GetDbKeyProperty(type);

            var sb = new StringBuilder();
            sb.AppendFormat("DELETE FROM {0} WHERE ", GetTableName(type));
            // The condition uses only the key property, whose parameter has the same name as its
            // column.
            if (key != null)
            {
                sb.AppendFormat("{0} = @{0} ", key.Name);
            }

            return sb.ToString();
        }

        public static string GenerateSelectWhere<T>(object values)
        {
            return GenerateSelectWhere(typeof (T), values);
        }

        /// <summary>
        /// The cache key pairs the type with the type of the values object, since only its property
        /// names go into the text: calls with other values of the same type share one entry.
        /// </summary>
        public static string GenerateSelectWhere(Type entityType, object values)
        {
            var tuple = Tuple.Create(entityType, values.GetType());

            if (!s_selectWhereCache.ContainsKey(tuple))
            {
                s_selectWhereCache.TryAdd(tuple, GenerateSelectWhereInternal(entityType, values));
            }

            return s_selectWhereCache[tuple];
        }

        private static string GenerateSelectWhereInternal(Type entityType, object values)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("SELECT * FROM {0} WHERE ", GetTableName(entityType));

            // Each public property of the values object, such as an anonymous object, becomes one
            // equality test. For example, new { Name = "n", Kind = 1 } against TypeEntity gives
            // SELECT * FROM Type WHERE Name = @Name AND Kind = @Kind.
            foreach (var property in values.GetType().GetProperties())
            {
                sb.AppendFormat("{0} = @{0} AND ", property.Name);
            }

            // Remove the extra AND
            sb.Remove(sb.Length - 5, 5);

            return sb.ToString();
        }
    }
}
