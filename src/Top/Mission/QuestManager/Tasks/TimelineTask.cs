/*
 * Quest step that plays a PlayableDirector timeline and finishes once the timeline has run for its
 * duration in unscaled time. Setup activates and plays the director, records the start time,
 * pauses time scale if needPause is set and hides the UI, passing this object as the requester.
 * Update polls until the duration has elapsed, then stops and deactivates the director, resumes
 * and unhides using the same object, and finishes.
 */
using UnityEngine;
using UnityEngine.Playables;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.QuestManager.Tasks;
using Brarorix.Top.Common.PanelManager;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class TimelineTask : AbstractTask, ITimeScaleChanger, IUIHider
    {
        [SerializeField] private PlayableDirector playableDirector;
        [SerializeField] private bool needPause;

        private float activateTime;
        private bool isActive;

        protected override void SetUpTask()
        {
            playableDirector.gameObject.SetActive(true);
            playableDirector.Play();
            // Unscaled time keeps the countdown running while the time scale is paused.
            activateTime = Time.unscaledTime;
            isActive = true;
            if (needPause)
            {
                questReferencesContainer.TimeScaleManager.Pause(this);
            }
            questReferencesContainer.PanelManager.HideUI(this);
        }

        private void Update()
        {
            if (!isActive)
            {
                return;
            }
            if (activateTime + playableDirector.duration <= Time.unscaledTime)
            {
                playableDirector.Stop();
                playableDirector.gameObject.SetActive(false);
                if (needPause)
                {
                    questReferencesContainer.TimeScaleManager.Resume(this);
                }
                questReferencesContainer.PanelManager.UnhideUI(this);
                isActive = false;
                FinishTask();
            }
        }
    }
}
