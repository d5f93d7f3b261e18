/*
 * Marks a property that DbTypeHelper leaves out of the column list.
 */
using System;

namespace DependDB.Database
{
	[AttributeUsage(AttributeTargets.Property)]
	public class DbIgnoreAttribute : Attribute { }
}
