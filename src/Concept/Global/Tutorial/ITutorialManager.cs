/*
 * Declares the tutorial manager contract: agents report when they are resolved, processed, focused
 * or unfocused, callers can skip or query the tutorial, and listeners subscribe to scenario-end
 * events carrying TutorialEventParametrs.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission.Tutorial;

namespace Brarorix.Concept.Global.Tutorial
{
    public interface ITutorialManager : IBean, IPostResolved, IEventController<TutorialScenarioEndEvent, TutorialEventParametrs>
    {
        void TutorialAgentResolved(BaseTutorialAgent agent);
        void TutorialAgentProcessed(BaseTutorialAgent agent);
        void SideRelease();
        void TutorialAgentFocus(BaseTutorialAgent agent);
        void TutorialAgentFocusLost(BaseTutorialAgent agent);
        void SkipTutorial();
        bool IsTutorialShowing();
        void SkipGameTutorial();
    }
}
