using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Common.Database
{
    /// <summary>
    /// Catalogue asset: a serialized list of entries, looked up by their GetName().
    /// </summary>
    public abstract class Database<T> : ScriptableObject, IDatabase<T> where T : IInfo
    {
        [SerializeField]
        protected List<T> entities = new List<T>();

        /// <summary>
        /// The first entry with that name, or default when none has it.
        /// </summary>
        public T GetInfo(string entityName)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] != null && entities[i].GetName() == entityName)
                {
                    return entities[i];
                }
            }

            return default;
        }

        public List<T> GetEntities()
        {
            return entities;
        }
    }
}
