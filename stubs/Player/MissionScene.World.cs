// Stand-in of the engine's player: the mission scenes' world (see MissionScene.cs).
using Brarorix.Top.Mission.MeshCombiner;
using Brarorix.Top.Mission.SemiStaticBatching;
using AmbientManager = Brarorix.Top.Mission.Ambient.AmbientManager;
using PDOManager = Brarorix.Top.Mission.PDOManager.PDOManager;
using QuestManager = Brarorix.Top.Mission.QuestManager.QuestManager;

namespace Player
{
    public static partial class MissionScene
    {
        /// <summary>Quests, ambient sound, pseudo-dynamic props, batching and mesh combining (the FPS metric sits with the HUD).</summary>
        private static void BuildWorld()
        {
            var quests = Manager<QuestManager>();
            QuestData.Build(quests, quests.gameObject.scene.name);
            Manager<AmbientManager>();
            Manager<PDOManager>();
            Manager<SemiStaticBatchingManager>();
            Manager<SkinnedMeshCombiner>();
        }
    }
}
