/*
 * Asset type for a Database<T> of ItemInfo entries, creatable from the Databases menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Items
{
    [CreateAssetMenu(fileName = "ItemDatabase", menuName = "Databases/ItemDatabase", order = 0)]
    public class ItemDatabase : Database<ItemInfo>
    {
    }
}
