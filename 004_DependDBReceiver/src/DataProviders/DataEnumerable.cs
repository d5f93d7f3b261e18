/*
 * Turns an enumerator type into an enumerable: each GetEnumerator call builds a new T, so every
 * enumeration starts over.
 */
using System.Collections;
using System.Collections.Generic;

namespace DependDB.Receiver.DataProviders
{
	internal class DataEnumerable<T> : IEnumerable<DataPackage> where T : IEnumerator<DataPackage>, new()
	{
		public IEnumerator<DataPackage> GetEnumerator()
		{
			return new T();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
