/*
 * Defines the difference hierarchy: a root that stores actual and expected values as objects and
 * supplies a weight, value equality and hashing; a typed layer that casts them back; and a
 * collection layer whose equality and hash work on elements rather than on the enumerable
 * instances. Concrete differences derive from the typed or collection layer and may override the
 * weight.
 */
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util.Signatures.Differences
{
    
    public abstract class SignatureDifference
    {
        protected readonly object ActualObject;

        protected readonly object ExpectedObject;

        
        protected SignatureDifference(object actualObject, object expectedObject)
        {
            ActualObject = actualObject;
            ExpectedObject = expectedObject;
        }

        
        /// <summary>
        /// Defaults to 1; subclasses raise it for mismatches that should count more, as
        /// NameDifference does with 100.
        /// </summary>
        public virtual int Weight
        {
            get { return 1; }
        }

        
        /// <summary>
        /// Compares the stored values with their own Equals, so for strings, ints and bools two
        /// separately built differences holding equal values are equal.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is SignatureDifference))
            {
                return false;
            }

            SignatureDifference castObject = (SignatureDifference) other;
            return ActualObject.Equals(castObject.ActualObject) && ExpectedObject.Equals(castObject.ExpectedObject);
        }

        
        public override int GetHashCode()
        {
            return ActualObject.GetHashCode() ^ ExpectedObject.GetHashCode();
        }
    }
    
    /// <summary>
    /// Typed view over the root; the casts in Actual and Expected hold because the constructor only
    /// accepts values of T.
    /// </summary>
    public abstract class SignatureDifference<T> : SignatureDifference
    {
        
        protected SignatureDifference(T actual, T expected)
            : base(actual, expected)
        {
        }

        /// <summary>
        /// The actual value in this difference (i.e. the value in the project being analyzed).
        /// </summary>
        
        public T Actual
        {
            get { return (T) ActualObject; }
        }

        /// <summary>
        /// The expected value in this difference (i.e. the value in the database).
        /// </summary>
        
        public T Expected
        {
            get { return (T) ExpectedObject; }
        }
    }

    /// <summary>
    /// Needed because the root's Equals would compare, for example, two List&lt;string&gt;
    /// instances by reference rather than by content.
    /// </summary>
    public abstract class SignatureCollectionDifference<T> : SignatureDifference<IEnumerable<T>>
    {
        protected SignatureCollectionDifference(IEnumerable<T> actual, IEnumerable<T> expected)
            : base(actual, expected)
        {
        }

        /// <summary>
        /// Equal when both actual and expected hold the same elements in the same order: [a, b]
        /// against [a, b] matches, [b, a] does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SignatureCollectionDifference<T>))
            {
                return false;
            }

            SignatureCollectionDifference<T> castObject = (SignatureCollectionDifference<T>) obj;

            return Actual.SequenceEqual(castObject.Actual) && Expected.SequenceEqual(castObject.Expected);
        }

        public override int GetHashCode()
        {
            // Hashes the elements, as Equals compares them, so equal sequences held in different
            // instances hash the same.
            return Actual.Concat(Expected).Aggregate(17, (hash, element) => hash * 31 + EqualityComparer<T>.Default.GetHashCode(element));
        }
    }
}
