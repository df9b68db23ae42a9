/*
 * A serializable reward entry: a reward kind string, tagged with five category names, and an
 * integer count.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Global.IAP
{
    [Serializable]
    public class IAPReward
    {
        [SelectiveString("Currency", "Ammo", "Item", "Weapon", "Clothes")]
        public string Reward;

        public int Count;
    }
}
