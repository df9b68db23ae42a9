/*
 * Speaker kinds numbered 0 to 3. Player is 0, so it is the default value.
 */
using UnityEngine;
using UnityEngine.Audio;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;

namespace Brarorix.Top.Mission.Dialog
{
    public enum SpeakerType
    {
        Player,
        StaticPoint,
        QuestActor,
        OnlyPhone,
    }
}
