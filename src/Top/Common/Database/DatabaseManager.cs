using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Global.Shop;
using UnityEngine;

namespace Brarorix.Top.Common.Database
{
    /// <summary>
    /// Holds the Database assets and the lone IInfo assets that have no database (e.g. clothes,
    /// radio stations) and looks their entries up by name, by type or by shop category.
    /// </summary>
    [Singleton]
    public class DatabaseManager : MonoBehaviour, IDatabaseManager, IPostResolved
    {
        private const string GetEntitiesMethodName = "GetEntities";

        [SerializeField] private List<ScriptableObject> databases = new List<ScriptableObject>();
        [SerializeField] private List<ScriptableObject> infos = new List<ScriptableObject>();

        /// <summary>
        /// Every entry of the databases, in their order, followed by the lone infos.
        /// </summary>
        private List<IInfo> allInfos;

        private List<IInfo> AllInfos
        {
            get
            {
                if (allInfos == null)
                {
                    CollectInfos();
                }

                return allInfos;
            }
        }

        public void PostResolved()
        {
            CollectInfos();
        }

        /// <summary>
        /// The first entry of type T with that name, or default when none has it.
        /// </summary>
        public T GetInfo<T>(string infoName) where T : IInfo
        {
            List<IInfo> all = AllInfos;
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] is T info && info.GetName() == infoName)
                {
                    return info;
                }
            }

            return default;
        }

        /// <summary>
        /// All entries of type T, database entries first, then the lone infos.
        /// </summary>
        public List<T> GetAllInfoByType<T>() where T : IInfo
        {
            var result = new List<T>();

            List<IInfo> all = AllInfos;
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] is T info)
                {
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// All entries of type T whose shop category is the given one.
        /// </summary>
        public List<T> GetAllInfoByShopCategory<T>(ShopCategory category) where T : ShopItemInfo
        {
            var result = new List<T>();

            List<IInfo> all = AllInfos;
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] is T info && info.ShopCategory == category)
                {
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// A Database of any entry type gives its entries through GetEntities, read by reflection
        /// because the entry type is only known at run time.
        /// </summary>
        private void CollectInfos()
        {
            allInfos = new List<IInfo>();

            foreach (ScriptableObject database in databases)
            {
                if (database == null)
                {
                    continue;
                }

                MethodInfo getEntities = database.GetType().GetMethod(GetEntitiesMethodName, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
                if (getEntities == null)
                {
                    Debug.LogError("DatabaseManager: " + database.name + " is not a database");
                    continue;
                }

                if (getEntities.Invoke(database, null) is IEnumerable entities)
                {
                    foreach (object entity in entities)
                    {
                        if (entity is IInfo info)
                        {
                            allInfos.Add(info);
                        }
                    }
                }
            }

            foreach (ScriptableObject info in infos)
            {
                if (info == null)
                {
                    continue;
                }

                if (info is IInfo infoEntry)
                {
                    allInfos.Add(infoEntry);
                }
                else
                {
                    Debug.LogError("DatabaseManager: " + info.name + " is not an IInfo");
                }
            }
        }
    }
}
