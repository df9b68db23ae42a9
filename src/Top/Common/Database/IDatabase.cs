/*
 * Generic store of IInfo entries, looked up by name or listed whole.
 */
using System.Collections.Generic;

namespace Brarorix.Top.Common.Database
{
    public interface IDatabase<T> where T : IInfo

    {
        T GetInfo(string entityName);
        List<T> GetEntities();
    }
}
