/*
 * Runs tutorial scenarios step by step across scene loads. Agents register by key as they resolve.
 * On a non-additive load, the first unpassed scenario for that scene is chosen. Each step then
 * activates the agent named by its element and shows the view once that agent is in focus and
 * active. An agent's completion advances the step; with WaitSidedRelease, it only hides the
 * description until SideRelease advances. After the last element the scenario is marked passed and
 * an end event is raised. Finishing the last configured scenario turns the tutorial off.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Top.Mission.Tutorial
{
[Singleton]
[PostResolveDependency(typeof(ILoadSceneManager), typeof(IPreferenceManager))]
public class TutorialManager : MonoBehaviour, ITutorialManager, IEventController<TutorialScenarioEndEvent, TutorialEventParametrs>, IPostResolved
{
    /// <summary>
    /// Seconds without a new step in a game tutorial scenario before the skip button appears and
    /// the view opens.
    /// </summary>
    private const  float                                             MinIdleTimeInGameTutorial = 15;
    [SerializeField]
    private        TutorialScenario[]                                scenarios;
    
    [Inject]
    private        ILoadSceneManager                                 loadSceneManager;
    [Inject]
    private        ITutorialView                                     tutorialView;
    [Inject]
    private        ILocalizationManager                              localizationManager;
    [Inject]
    private        IPreferenceManager                                preferenceManager;
    [Inject]
    private        IAnalyticsManager                                 analyticsManager;
    [Inject]
    private        IGameModeManager                                  gameModeManager;
    private        EventController<TutorialScenarioEndEvent, TutorialEventParametrs>
                                                                     eventController;
    
    
    /// <summary>
    /// Agents of the loaded scenes, keyed by their agent key. Cleared on every unload except the
    /// preview scene.
    /// </summary>
    private readonly Dictionary<string, BaseTutorialAgent >          agents = new Dictionary<string, BaseTutorialAgent >();
    private          TutorialScenario                                currentScenario;
    /// <summary>
    /// -1 means no step has started. InitNextScenarioStep increments before indexing, so the first
    /// step uses element 0.
    /// </summary>
    private          int                                             currentIndexInScenario = -1;
    private          BaseTutorialAgent                               currentExpectedAgent;
    private          TutorialScenarioElement                         currentScenarioElement;
    /// <summary>
    /// True while the view is shown for the current expected agent. It keeps repeated focus events
    /// from reopening or closing the view twice.
    /// </summary>
    private          bool                                            agentShow              = false;
    private          bool                                            isTutorialActive       = false;
    private          float                                           lastStepTime;
    
    public void PostResolved()
    {
        eventController = new EventController<TutorialScenarioEndEvent, TutorialEventParametrs>(loadSceneManager, true);
        loadSceneManager.AddListener<UnloadSceneEvent>(OnSceneUnload, EventContextType.Global);

        // Scene loads are only listened to while the tutorial is not recorded as passed.
        // SkipTutorial removes this listener again.
        isTutorialActive = !preferenceManager.LoadValue("TutorialIsPassedKey", false);

        if (isTutorialActive)
        {
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
        }
    }
    
    public void TutorialAgentResolved(BaseTutorialAgent agent)
    {
        var key = agent.GetAgentKey();
        if (agents.ContainsKey(key))
        {
            throw new Exception($"Find dublicate tutorial keys on objects: {agents[key].gameObject} and {agent.gameObject}.");
        }
        agents.Add(key, agent);
    }

    public void TutorialAgentProcessed(BaseTutorialAgent agent)
    {
        // Completions from any agent other than the expected one are ignored.
        if(agent != currentExpectedAgent) return;

        currentExpectedAgent = null;
        
        // The view stays open without its description, and the step waits for SideRelease to
        // advance.
        if (currentScenarioElement.WaitSidedRelease)
        {
            tutorialView.ToggleDescription(false);
            return;
        }
        
        tutorialView.Close();
        
        InitNextScenarioStep();
    }

    public void SideRelease()
    {
        // Before the first step there is no element, so the call is ignored.
        if (currentScenarioElement == null) return;
        if (currentScenarioElement.WaitSidedRelease)
        {
            tutorialView.Close();
            
            InitNextScenarioStep();
        }
    }
    
    public void TutorialAgentFocus(BaseTutorialAgent agent)
    {
        if (!isTutorialActive)
        {
            return;
        }
        
        if (agent == currentExpectedAgent && agentShow == false)
        {
            HandleAgent(agent);
        }
    }

    public void TutorialAgentFocusLost(BaseTutorialAgent agent)
    {
        if (!isTutorialActive)
        {
            return;
        }

        if (agent == currentExpectedAgent && agentShow)
        {
            tutorialView.Close();
            agentShow = false;
        }
    }

    private void OnSceneLoad(SceneEventParametrs sceneEvent)
    {
        // Additive loads keep whatever scenario is running.
        if (sceneEvent.LoadMode == LoadSceneMode.Additive) return;

        // A scenario left unfinished in the previous scene does not go on here: its agents are gone.
        currentScenario = null;
        for (int i = 0; i < scenarios.Length; i++)
        {
            TutorialScenario scenario = scenarios[i];
            // Scenarios are matched by scene name in array order. The first one not yet passed is
            // taken, so two scenarios for the same scene run on separate loads.
            if (scenario.ScenarioScene == sceneEvent.Scene.name && scenario.IsPassed == false)
            {
                currentScenario = scenario;
                currentIndexInScenario = -1;
                lastStepTime = Time.time;
                break;
            }
        }

        if (currentScenario != null)
        {
            // InitNextScenarioStep throws if an element's key has no registered agent. The agents
            // of the loaded scene must therefore have registered before this delayed call runs.
            Invoke(nameof(InitNextScenarioStep), 0.1f);
        }
    }
    
    private void OnSceneUnload(SceneEventParametrs sceneEvent)
    {

        if (sceneEvent.Scene.name == "Preview Scene")
        {
            return;
        }
        
        // Registrations are dropped here, so a later scene registers its own agents under the same
        // keys without a duplicate-key exception.
        agents.Clear();

        if (isTutorialActive)
        {
            tutorialView.Close();
        }
    }

    /// <summary>
    /// Ends the whole tutorial for this session: the expected agent is disabled, and removing the
    /// load listener means later scenes start no scenario.
    /// </summary>
    public void SkipTutorial()
    {
        tutorialView.Close();
        currentScenario = null;
        currentIndexInScenario = -1;
        isTutorialActive = false;
        agentShow = false;
        if (currentExpectedAgent != null)
        {
            currentExpectedAgent.DisableAgent();
        }
        currentExpectedAgent = null;
        loadSceneManager.RemoveListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
    }

    private void InitNextScenarioStep()
    {
        if (currentScenario == null) return;
        
        currentIndexInScenario++;

        // Example with three elements: after the step at index 2, the index becomes 3 and the
        // scenario finishes.
        if (currentIndexInScenario >= currentScenario.ScenarioElements.Length)
        {
            FinishCurrentScenario();
            return;
        }
        
        currentScenarioElement = currentScenario.ScenarioElements[currentIndexInScenario];
        
        if (!agents.TryGetValue(currentScenarioElement.UIElementKey, out var agent))
        {
            throw new Exception($"Not found tutorial agent for key: {currentScenarioElement.UIElementKey}.");
        }

        // The agent is activated before the check. If it is both in focus and active in the
        // hierarchy, it is shown at once; otherwise the view waits for TutorialAgentFocus.
        agent.ActivateAgent();

        currentExpectedAgent = agent;
        agentShow = false;
        // Resets the idle timer that ProcessGameTutorial measures.
        lastStepTime = Time.time;

        if (agent.IsAgentInFocus() && agent.IsAgentActive())
        {
            HandleAgent(agent);
        }
    }

    private void FinishCurrentScenario()
    {
        // Only the last array entry ends the tutorial. Earlier scenarios leave isTutorialActive
        // set, so later scene loads can pick the next one.
        if (currentScenario == scenarios[scenarios.Length - 1])
        {
            isTutorialActive = false;
        }
        currentScenario.IsPassed = true;
        currentScenario = null;
        currentIndexInScenario = -1;
        
        // Listeners always receive default parameters.
        eventController.RaiseEvent<TutorialScenarioEndEvent>(default(TutorialEventParametrs));
    }

    private void HandleAgent(BaseTutorialAgent tutorialAgent)
    {
        tutorialView.Open();
        tutorialView.ToggleDescription(true);
        // The pointer is placed using the agent's canvas and rect, and the description is
        // translated from the element's key.
        tutorialView.SetPointerArea(tutorialAgent.ParentCanvas, tutorialAgent.RectTransform, currentScenarioElement.PointerType);
        tutorialView.ToggleSkipTutorialButton(currentScenario.CanSkipped);
        tutorialView.SetAreaDescription(localizationManager.Translate(currentScenarioElement.DescriptionKey));
        agentShow = true;
    }

    public bool IsTutorialShowing() => agentShow;

    private void Update()
    {
        if (!isTutorialActive)
        {
            return;
        }
        
        if (currentScenario != null && currentScenario.IsGameTutorial)  
        {
            ProcessGameTutorial();
        }
    }
    
    private void ProcessGameTutorial()
    {
        // Example: with lastStepTime at 10 and Time.time at 26, the gap of 16 exceeds 15, so the
        // button shows. This is evaluated every frame, so the button hides again once a new step
        // resets lastStepTime.
        bool show = Time.time - lastStepTime > MinIdleTimeInGameTutorial;
        tutorialView.ToggleGameTutorialSkipButton(show);

        if (show)
        {
            tutorialView.Open();
        }
    }

    public void SkipGameTutorial()
    {
        // Only game tutorial scenarios can be skipped this way. The scenario is finished normally,
        // so it is marked passed and the end event is raised before GlobalGame mode starts.
        if(!currentScenario.IsGameTutorial) return;
        
        FinishCurrentScenario();
        tutorialView.Close();
        analyticsManager.SendEvent(AnalyticsEventType.TutorialSkipped);
        gameModeManager.RunGameMode(GameModeType.GlobalGame);
    }

    public void AddListener<TA>(Action<TutorialEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : TutorialScenarioEndEvent
    {
        eventController.AddListener<TA>(action, eventContextType);
    }

    public void RemoveListener<TR>(Action<TutorialEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : TutorialScenarioEndEvent
    {
        eventController.RemoveListener<TR>(action, eventContextType);
    }
}
}
