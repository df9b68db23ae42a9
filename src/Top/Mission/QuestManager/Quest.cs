using System.Collections.Generic;
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// Runs its tasks in order. After the last task finishes the quest reports completion to the
    /// quest manager; a failed task or a fail condition ends it as failed.
    /// </summary>
    public class Quest : MonoBehaviour
    {
        [SerializeField]
        private string questId;
        [SerializeField]
        private bool isRepeatable;
        [SerializeField]
        private string analyticId;
        [SerializeField]
        private bool runAdsOnStart;
        [SerializeField]
        private string titleKey;
        [SerializeField]
        private string descritionKey;
        [SerializeField]
        private AbstractTask[] tasks = new AbstractTask[0];
        [SerializeField]
        private QuestFailCondition[] failConditions = new QuestFailCondition[0];
        [SerializeField]
        private List<QuestReward> rewards = new List<QuestReward>();
        [SerializeField]
        private int rewardExp;

        private QuestReferencesContainer references;
        private int currentTaskIndex = -1;

        public bool IsRepeatable => isRepeatable;
        public string AnalyticId => analyticId;
        public bool RunAdsOnStart => runAdsOnStart;
        public string TitleKey => titleKey;
        public string DescritionKey => descritionKey;

        /// <summary>
        /// The running task, or null when the quest is not running.
        /// </summary>
        public AbstractTask CurrentTask { get; private set; }

        public string GetQuestId()
        {
            return questId;
        }

        public void MakeGlobalReference(QuestReferencesContainer refs)
        {
            references = refs;
            for (int i = 0; i < tasks.Length; i++)
            {
                tasks[i].MakeGlobalReference(refs);
            }
        }

        public void StartQuest()
        {
            currentTaskIndex = -1;
            StartNextTask();
        }

        /// <summary>
        /// Tells the running task, then reports the failure to the quest manager.
        /// </summary>
        public void QuestFail()
        {
            if (CurrentTask == null)
            {
                return;
            }

            var failedTask = CurrentTask;
            CurrentTask = null;
            failedTask.QuestFail();
            references.questManager.FinishQuest(this, false);
        }

        public bool IsItFailCondition(QuestFailCondition condition)
        {
            return System.Array.IndexOf(failConditions, condition) >= 0;
        }

        public List<QuestReward> GetRewards()
        {
            return rewards;
        }

        public int GetRewardExp()
        {
            return rewardExp;
        }

        private void StartNextTask()
        {
            currentTaskIndex++;
            if (currentTaskIndex >= tasks.Length)
            {
                CurrentTask = null;
                references.questManager.FinishQuest(this, true);
                return;
            }

            var task = tasks[currentTaskIndex];
            CurrentTask = task;
            task.StartTask(status => OnTaskStatusChange(task, status));
        }

        /// <summary>
        /// Reports from a task that is no longer running are ignored.
        /// </summary>
        private void OnTaskStatusChange(AbstractTask task, TaskStatus status)
        {
            if (task != CurrentTask)
            {
                return;
            }

            if (status == TaskStatus.Finished)
            {
                StartNextTask();
            }
            else
            {
                QuestFail();
            }
        }
    }
}
