/*
 * Asset type for a Database<T> of BuffInfo entries, creatable from the Databases menu.
 */
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Item;
using UnityEngine;

namespace Brarorix.Top.Common.Items
{
    [CreateAssetMenu(fileName = "BuffDatabase", menuName = "Databases/BuffDatabase", order = 0)]
    public class BuffDatabase : Database<BuffInfo>
    {
    }
}
