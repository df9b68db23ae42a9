/*
 * A MonoBehaviour that marks a UI element a tutorial step can point at. After dependency
 * resolution it registers itself with the tutorial manager under its key. Focus changes and
 * completion are reported back only while the manager has activated it. Activation can attach an
 * Animator driven by the configured controller, and disabling removes it. Subclasses decide when
 * the step is done by calling AgentProcesed.
 */
using Brarorix.Injectro.Core;
using Brarorix.Concept.Global.Tutorial;
using UnityEngine;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.Tutorial
{
public abstract class BaseTutorialAgent : MonoBehaviour, IPostResolved, IFocusHandler
{
    [SerializeField]
    [SelectiveString("TutorialUIElements")]
    private string agentKey;
    [SerializeField]
    private RuntimeAnimatorController additionalAnimatorController;
    protected bool IsActive = false;
    [Inject]
    private ITutorialManager tutorialManager;
    
    /// <summary>
    /// Only an active agent reports completion. It then notifies the manager and disables itself,
    /// so a second call does nothing.
    /// </summary>
    protected virtual void AgentProcesed()
    {
        if (IsActive == false)
        {
            return;
        }
        
        tutorialManager.TutorialAgentProcessed(this);
        DisableAgent();
    }

    private bool inFocus = false;
    private Animator curAnimator = null;

    public RectTransform RectTransform => transform as RectTransform;
    public Canvas ParentCanvas => GetComponentInParent<Canvas>();

    /// <summary>
    /// The manager throws if another agent has already registered the same key.
    /// </summary>
    public void PostResolved()
    {
        tutorialManager.TutorialAgentResolved(this);
    }

    public virtual void ActivateAgent()
    {
        IsActive = true;

        // The Animator exists only while the agent is active. DisableAgent destroys it, so the
        // animation plays just during this agent's tutorial step.
        if (additionalAnimatorController)
        {
            curAnimator = gameObject.AddComponent<Animator>();
            curAnimator.runtimeAnimatorController = additionalAnimatorController;
        }
    }

    public virtual void DisableAgent()
    {

        IsActive = false;
        
        if (curAnimator)
        {
            Destroy(curAnimator); 
        }
    }

    public string GetAgentKey()
    {
        return agentKey;
    }

    /// <summary>
    /// inFocus is recorded even while inactive, so the manager can check IsAgentInFocus when a
    /// later step activates this agent.
    /// </summary>
    public void OnFocus()
    {
        inFocus = true;
            
        if(IsActive == false) return;
            
        tutorialManager.TutorialAgentFocus(this);
    }

    public void OnFocusLost()
    {
        inFocus = false;
            
        if(IsActive == false) return;
            
        tutorialManager.TutorialAgentFocusLost(this);
    }


    public bool IsAgentInFocus()
    {
        return inFocus;
    }


    /// <summary>
    /// Reports whether the GameObject is active in the hierarchy, not the tutorial IsActive flag.
    /// </summary>
    public bool IsAgentActive()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Unlike OnFocus, enabling and disabling report focus whether or not the agent is active. The
    /// manager ignores agents that are not the expected one.
    /// </summary>
    private void OnEnable()
    {
        if (gameObject.activeInHierarchy)
        {
            tutorialManager.TutorialAgentFocus(this);
        }
    }

    private void OnDisable()
    {
        tutorialManager.TutorialAgentFocusLost(this);
    }
}
}
