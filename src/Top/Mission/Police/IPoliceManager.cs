/*
 * Declares the police contract: wanted stars and criminal points with their maximums, offence
 * reporting through PlayerCreateCriminal, and a search radius check. Spawn requests return a bool
 * and pass a car or a pedestrian id back through an out parameter. It raises PoliceEvent through
 * the inherited event controller and takes part in post-resolve setup.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission.TrafficManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Police
{
    public interface IPoliceManager: IPostResolved, IBean, IEventController<PoliceEvent, PoliceEventParametrs>
    {
        int CurrentCriminalStars();
        int MaxCriminalStars();
        int CurrentCriminalPoints();
        int MaxCriminalPoints();
        void ResetCriminalPoints();
        void ChangeCriminalPoints(int amount);
        Vector3 SearchCriminalPosition();
        void PlayerCreateCriminal(Criminal criminalType,int injuredID,Vector3 positionCriminal);
        bool PlayerInSearchRadius();
        bool NeedSpawnPoliceCar(out CarForSpawn carForSpawn);
        bool NeedSpawnPolicePedestrian(out string pedestrianId);
    }

}
