/*
 * Drives one smart car through a behaviour graph as a state machine. Each update runs the current
 * state's actions and then checks its transitions, while the physics step is handed to the car's
 * move controller. Nothing happens in UpdateProcess until SetBehaviourGraph has supplied a graph
 * with a non-null StartState. The manager references are passed once through the constructor and
 * exposed so that actions and decisions can reach them through the controller they receive.
 */
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.WaterManager;

namespace Brarorix.Top.Mission.SmartCars.Behaviour
{
    public class CarBehaviourController
    {
        public SmartCarManager.CarContainer Car { get; private set; }

        /// <summary>
        /// TransitionToState sets this back to -1 on every state change, so a value stored here
        /// lasts only while one state stays current.
        /// </summary>
        public float CacheFloat = -1;

        public IPlayerManager PlayerMng { get; private set; }
        public INPCManager NPCMng { get; private set; }
        public IPoolManager PoolMng { get; private set; }
        public SmartCarManager SmartCarMng { get; private set; }
        public IPoliceManager PoliceMng { get; private set; }
        public IMapManager MapMng { get; private set; }
        public IPathfindManager PathfindMng { get; private set; }
        public ITrafficManager TrafficMng { get; private set; }
        public IWaterManager WaterMng { get; private set; }
        public IQuestManager QuestMng { get; private set; }
        public ISoundManager SoundMng { get; private set; }

        private CarBehaviourGraph behaviourGraph;
        private CarBehaviourState currentState;


        /// <summary>
        /// Replacing the graph always restarts at its StartState. A null graph throws when
        /// StartState is read.
        /// </summary>
        public void SetBehaviourGraph(CarBehaviourGraph newBehaviourGraph)
        {
            behaviourGraph = newBehaviourGraph;
            currentState = behaviourGraph.StartState;
        }

        public CarBehaviourController(SmartCarManager.CarContainer car, SmartCarManager smartCarManager, IPlayerManager playerManager, INPCManager npcManager, IPoolManager poolManager, IPoliceManager policeManager, IMapManager mapManager, IPathfindManager pathfindManager, ITrafficManager trafficManager, IWaterManager waterManager, IQuestManager questManager, ISoundManager soundManager)
        {
            Car = car;
            
            NPCMng = npcManager;
            PoolMng = poolManager;
            PlayerMng = playerManager;
            SmartCarMng = smartCarManager;
            PoliceMng = policeManager;
            MapMng = mapManager;
            PathfindMng = pathfindManager;
            TrafficMng = trafficManager;
            WaterMng = waterManager;
            QuestMng = questManager;
            SoundMng = soundManager;
        }

        public void UpdateProcess()
        {
            // This also covers a graph whose StartState is null, which leaves the car idle rather
            // than throwing.
            if (behaviourGraph == null || currentState == null)
            {
                return;
            }
            
            // Actions run before transitions, so a state entered during this update first runs its
            // actions on the next update.
            ProcessActions();
            ProcessTransitions();
        }

        public void FixedUpdateProcess()
        {
            // This does not check for a graph, so movement physics keeps stepping even while the
            // behaviour is idle.
            Car.MoveController.FixedUpdateProcess();
        }

        private void ProcessActions()
        {
            if (currentState.Actions == null)
            {
                return;
            }
            
            for (int i = 0; i < currentState.Actions.Length; i++)
            {
                currentState.Actions[i].DoAction(this);
            }
        }
        
        private void ProcessTransitions()
        {
            if (currentState.Transitions == null)
            {
                return;
            }
            
            // Transitions are tried in array order, and the first one whose chosen branch is
            // non-null wins, so at most one state change happens per update. For example, with [A:
            // true→null, false→S2] and [B: true→S3], if A decides true it changes nothing and B is
            // evaluated; if B is true the car moves to S3.
            for (int i = 0; i < currentState.Transitions.Length; i++)
            {
                var transition = currentState.Transitions[i];
                if (transition.Decision.GetDecision(this))
                {
                    if(TransitionToState(transition.TrueState))
                    {
                        break;
                    }
                }
                else
                {
                    if (TransitionToState(transition.FalseState))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null target means "no change here" and returns false, so the caller keeps looking. A
        /// non-null target counts as a change even if it is the current state, which still clears
        /// CacheFloat.
        /// </summary>
        private bool TransitionToState(CarBehaviourState nextState)
        {
            if (nextState != null)
            {
                CacheFloat = -1;
                currentState = nextState;
                return true;
            }
            
            return false;
        }
    }
}
