/*
 * Quest step finished when the player enters a vehicle whose name exactly matches carName; setup
 * does nothing, and entering any other vehicle is ignored.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class GetIntoCarTask : AbstractTask
    {
        [SerializeField] [SelectiveString("Vehicle")] private string carName;

        public override void PlayerGetInVehicleQuestAction(int idCar, string carName)
        {
            if (carName.Equals(this.carName))
            {
                FinishTask();
            }
        }

        protected override void SetUpTask()
        {
        }
    }
}
