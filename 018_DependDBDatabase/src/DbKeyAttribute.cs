/*
 * Marks the key property; DbTypeHelper expects at most one per type.
 */
using System;

namespace DependDB.Database
{
	[AttributeUsage(AttributeTargets.Property)]
	public class DbKeyAttribute : Attribute { }
}
