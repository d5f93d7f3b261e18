/*
 * Keyed collection in which each entity is its own key, compared by EntityComparer, so adding an
 * entity equal to one already held throws.
 */
using System.Collections.ObjectModel;
using DependDB.Database;

namespace DependDB.Receiver
{
	public class EntityBaseKeyedCollection<TItem> : KeyedCollection<IEntityBase, TItem>
	                                                where TItem : IEntityBase
	{
		public EntityBaseKeyedCollection() : base(new EntityComparer())
		{

		}

		protected override IEntityBase GetKeyForItem(TItem item)
		{
			return item;
		}
	}
}
