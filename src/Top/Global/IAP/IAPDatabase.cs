/*
 * Holds a serialized list of purchase entries and looks one up by its Id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brarorix.Top.Global.IAP
{
    public class IAPDatabase : ScriptableObject
    {
        public List<SingleIAP> IAPList;

        public IList<SingleIAP> GetInAppDatabase()
        {
            return IAPList;
        }

        public SingleIAP GetIAPById(string bundle)
        {
            // Returns the first entry whose Id matches exactly, or null when none does.
            return IAPList.FirstOrDefault(i => i.Id == bundle);
        }
    }
}
