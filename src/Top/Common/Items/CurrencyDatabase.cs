/*
 * Asset type for a Database<T> of CurrencyInfo entries, creatable from the Databases menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Items
{
    [CreateAssetMenu(fileName = "CurrencyDatabase", menuName = "Databases/CurrencyDatabase", order = 0)]
    public class CurrencyDatabase : Database<CurrencyInfo>
    {
    }
}
