/*
 * Holds one received dependency package with its unique id and delete tag. Equality and hashing
 * use only UniqueId, so packages with the same id are equal whatever their data.
 */
using System;
using DependDB.Xml.Package;

namespace DependDB.Receiver.DataProviders
{
	public class DataPackage
	{
		public DataPackage(DependencyPackage data, string uniqueId, string deleteTag)
		{
			Data = data;
			UniqueId = uniqueId;
			DeleteTag = deleteTag;
		}

		public DependencyPackage Data { get; set; }
		public string UniqueId { get; private set; }
		public string DeleteTag { get; private set; }

		private bool Equals(DataPackage other)
		{
			return String.Equals(UniqueId, other.UniqueId);
		}

		public override int GetHashCode()
		{
			// A null id hashes to 0, matching String.Equals, which treats two null ids as equal.
			return (UniqueId != null ? UniqueId.GetHashCode() : 0);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((DataPackage) obj);
		}
	}
}
