/*
 * Extension helpers for collections, strings, sequences, assemblies and exceptions. Several build
 * on each other: Join on a char forwards to Join on a string, SafeAggregate uses IsNullOrEmpty,
 * DistinctBy compares items through the nested DelegateComparer, and DeepCopy hands the object
 * graph to the recursive Process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace DependDB.Util
{
    /// <summary>
    /// Extension Methods
    /// </summary>
    public static class Extensions
    {
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> kvps)
        {
            foreach (var kvp in kvps)
            {
                // Dictionary.Add throws on a key already present or repeated in kvps, and the
                // pairs added before that one stay.
                dictionary.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Encapsulated exception stacktrace preservation when rethrowing an exception to be handled by an upper level (read: rethrow an inner exception)
        /// 
        /// Inside a catch block:
        /// 
        /// catch(Exception e)
        /// {
        ///		e.PreserveStackTrace();
        ///		throw;
        /// }
        /// 
        /// </summary>
        /// <param name="ex"></param>
        public static void PreserveStackTrace(this Exception ex)
        {
            StreamingContext ctx = new StreamingContext(StreamingContextStates.CrossAppDomain);
            ObjectManager mgr = new ObjectManager(null, ctx);
            SerializationInfo si = new SerializationInfo(ex.GetType(), new FormatterConverter());

            // GetObjectData captures the exception's state, including its stack trace, and
            // DoFixups writes it back into the same instance through SetObjectData.
            ex.GetObjectData(si, ctx);
            mgr.RegisterObject(ex, 1, si); // prepare for SetObjectData
            mgr.DoFixups(); // ObjectManager calls SetObjectData
        }

        /// <summary>
        /// Add a range of items to a HashSet collection
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> range)
        {
            // HashSet.Add ignores items already present, so duplicates neither throw nor appear
            // twice.
            foreach (var obj in range)
                set.Add(obj);
        }

        public static string[] Split(this string s, string separator)
        {
            // Empty pieces are dropped: "a,,b," split on "," gives "a" and "b".
            return s.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string Join<T>(this IEnumerable<T> enumerable, char separator)
        {
            return Join(enumerable, separator.ToString(CultureInfo.InvariantCulture));
        }

        public static string Join<T>(this IEnumerable<T> enumerable, string separator)
        {
            // The source is read again by First and Skip; for example, 1, 2, 3 joined with ", "
            // gives "1, 2, 3", and a null item adds nothing between its separators.
            if (!enumerable.Any()) return string.Empty;

            var builder = new StringBuilder();
            builder.Append(enumerable.First());

            foreach (T item in enumerable.Skip(1))
            {
                builder.Append(separator);
                builder.Append(item);
            }

            return builder.ToString();
        }

        public static IEnumerable<T> Concat<T>(this IEnumerable<T> enumerable, T item)
        {
            return enumerable.Concat(new[] { item });
        }

        public static TSource SafeAggregate<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, TSource> func, TSource defaultValue = default(TSource))
        {
            // Null or empty input returns defaultValue where Aggregate would throw
            // InvalidOperationException; a single item is returned as it is.
            return IsNullOrEmpty(source) ? defaultValue : source.Aggregate(func);
        }

        public static XElement AddRange(this XElement xElement, IEnumerable<object> children)
        {
            foreach (object child in children)
                xElement.Add(child);

            return xElement;
        }

        public static string GetAssemblyDirectory(this Assembly assembly)
        {
            // CodeBase is a URI, so its escaped path is unescaped, turning %20 back into a space,
            // before the file name is cut off.
            var uri = new UriBuilder(assembly.CodeBase);
            var path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        ///     DO NOT USE UNLESS YOU ARE BEING FORCED TO USE A CLR TYPE USED ELSEWHERE IN BROKEN CODE!
        ///     Allows you to bust references and move an object across the appdomain
        /// </summary>
        public static T DeepCopy<T>(this T obj) where T : class
        {
            // Null throws here, while null values deeper in the graph come back from Process as
            // null.
            if (obj == null) throw new ArgumentNullException("obj");
            return (T) Process(obj);
        }

        private static object Process(object obj)
        {
            if (obj == null) return null;
            Type type = obj.GetType();

            // Value types and strings are returned as they are, so reference fields inside a
            // struct keep pointing at the originals.
            if (type.IsValueType || type == typeof (string))
                return obj;
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                var array = obj as Array;
                // The new array has the same element type and length and holds each element copied
                // recursively; ChangeType to the array's own type returns it unchanged.
                Array newArr = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++) newArr.SetValue(Process(array.GetValue(i)), i);
                return Convert.ChangeType(newArr, obj.GetType());
            }

            if (type.IsClass)
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // MissingMethodException otherwise.
                object objValue = Activator.CreateInstance(obj.GetType());
                // Lists are rebuilt by adding each copied item instead of copying their fields.
                if (type.GetInterfaces().Contains(typeof (IList)))
                {
                    var i1 = (IList) obj;
                    var i2 = (IList) objValue;
                    foreach (var item in i1) i2.Add(Process(item));
                }
                else
                {
                    // Fields are copied one by one, recursively; null fields keep whatever the new
                    // instance's constructor set, and private fields declared in base classes are
                    // not returned by GetFields.
                    foreach (FieldInfo mi in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        object objVal = mi.GetValue(obj);
                        if (objVal != null) mi.SetValue(objValue, Process(objVal));
                    }
                }
                return objValue;
            }

            throw new ArgumentException("Unknown type");
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            // Null gives null, not an empty collection.
            if (enumerable == null) return null;

            var collection = new ObservableCollection<T>();
            foreach (var item in enumerable)
                collection.Add(item);
            return collection;
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> enumerable)
        {
            // Each Add raises its own CollectionChanged notification.
            foreach (var item in enumerable)
                collection.Add(item);
        }

        /// <summary>
        /// Checks if this object is null or has empty elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            // Any stops after the first element, so the check reads at most one item.
            return (enumerable == null || !enumerable.Any());
        }

        /// <summary>
        /// Returns an empty enumerable if this object is null.
        /// </summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> enumerable)
        {
            return enumerable ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Returns distinct elements from a sequence by using the provided identity function to identify values.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TIdentity>(this IEnumerable<T> enumerable, Func<T, TIdentity> identity)
        {
            // Items count as equal when their identities are equal by object.Equals, and the first
            // item with each identity is kept.
            return enumerable.Distinct(new DelegateComparer<T, TIdentity>(identity));
        }

        private class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
        {
            readonly Func<T, TIdentity> _identity;

            public DelegateComparer(Func<T, TIdentity> identity)
            {
                _identity = identity;
            }

            public bool Equals(T x, T y)
            {
                return Equals(_identity(x), _identity(y));
            }

            public int GetHashCode(T obj)
            {
                return _identity(obj).GetHashCode();
            }
        }
    }
}
