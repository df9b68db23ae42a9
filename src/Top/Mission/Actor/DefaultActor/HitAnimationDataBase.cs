/*
 * Declares a database of hit animations; each entry pairs an AnimationClip with the name GetName
 * returns, "Animation_*" by default.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor
{
    public class HitAnimationDataBase : Database<HitAnimationInfo>
    {
    }

    [System.Serializable]
    public class HitAnimationInfo : IInfo
    {
        public string AnimName = "Animation_*";
        public AnimationClip HitAnim;
        public string GetName()
        {
            return AnimName;
        }
    }
}
