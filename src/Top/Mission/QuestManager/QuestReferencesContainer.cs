/*
 * Bundles the managers that quests, their tasks and quest lines reach through one shared object.
 * Quest.MakeGlobalReference hands the same instance to each task. The constructor sets all twelve
 * references once; the first six are readonly fields and the other six have private setters, so
 * none changes after construction.
 */
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.SmartCars;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// The managers that quests and their tasks reach, handed over by the quest manager.
    /// </summary>
    public class QuestReferencesContainer
    {
        public readonly IPlayerManager playerManager;
        /// <summary>
        /// QuestLine takes its start point marker from this pool and returns it on deactivation.
        /// </summary>
        public readonly IPoolManager poolManager;
        public readonly IPickupManager pickupManager;
        /// <summary>
        /// Quest reports success or failure through FinishQuest here, and QuestLine asks
        /// IsQuestFinished when choosing which quest to offer.
        /// </summary>
        public readonly IQuestManager questManager;
        public readonly INPCManager npcManager;
        public readonly ISmartCarManager smartCarManager;

        public IDialogView DialogView { get; private set; }
        public IGameModeManager GameModeManager { get; private set; }
        public ITutorialManager TutorialManager { get; private set; }
        public IPanelManager PanelManager { get; private set; }
        public ITimeScaleManager TimeScaleManager { get; private set; }
        public IPreferenceManager PreferenceManager { get; private set; }

        /// <summary>
        /// No argument is checked, so a null is stored as given and surfaces only when a quest or
        /// task uses that member.
        /// </summary>
        public QuestReferencesContainer(IPlayerManager playerManager, IPoolManager poolManager, IPickupManager pickupManager,
            IQuestManager questManager, INPCManager npcManager, IDialogView dialogView, ISmartCarManager smartCarManager,
            IGameModeManager gameModeManager, ITutorialManager tutorialManager, IPanelManager panelManager,
            ITimeScaleManager timeScaleManager, IPreferenceManager preferenceManager)
        {
            this.playerManager = playerManager;
            this.poolManager = poolManager;
            this.pickupManager = pickupManager;
            this.questManager = questManager;
            this.npcManager = npcManager;
            this.smartCarManager = smartCarManager;
            DialogView = dialogView;
            GameModeManager = gameModeManager;
            TutorialManager = tutorialManager;
            PanelManager = panelManager;
            TimeScaleManager = timeScaleManager;
            PreferenceManager = preferenceManager;
        }
    }
}
