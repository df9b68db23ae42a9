/*
 * Declares how experience is added, either as a raw amount or by a gain event kind, and how the
 * current level and progress toward the next one are read back; player events pass through the
 * inherited event controller.
 */
using Brarorix.Top.Common.EventController;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.Player.ExpManager
{
    public interface IExpManager : IBean, IEventController<PlayerEvent, PlayerEventParametrs>
    {
        void AddExperience(float value);
        void AddExperience(ExperienceGainEventType expEventType);
        float GetLevelProgress();
        int GetCurrentLevel();
    }
    public enum ExperienceGainEventType
    {
        KillNpc = 30,
        DestroyVehicle = 40
    }
}
