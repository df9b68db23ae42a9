using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.TrafficManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Police
{
    /// <summary>
    /// The player's wanted level. Each crime adds the points set for its kind; the points give the
    /// stars through ascending thresholds. A crime that leaves the player wanted wakes the
    /// policemen near it, and every star gained asks for one more police walker and police car.
    /// While wanted, the player counts as found when a living policeman is within the search
    /// radius of him, and the search position then follows him.
    /// </summary>
    [Singleton]
    [PostResolveDependency]
    public class PoliceManager : MonoBehaviour, IPoliceManager
    {
        /// <summary>
        /// Points given for one crime of this kind.
        /// </summary>
        [Serializable]
        public class CriminalPoints
        {
            public Criminal Criminal;
            public int Points;
        }

        [SerializeField] private CriminalPoints[] criminalPoints = new CriminalPoints[0];

        /// <summary>
        /// Points needed for each star, ascending: entry i is the threshold of star i + 1. The
        /// last entry is the most points the player can have.
        /// </summary>
        [SerializeField] private int[] starThresholds = new int[0];

        [SerializeField] private float searchRadius = 50f;

        [SerializeField] private float searchCheckPeriod = 1f;

        /// <summary>
        /// Police NPC asked for when star i + 1 is gained; stars past the end use the last entry.
        /// </summary>
        [SelectiveString("NPC")]
        [SerializeField] private string[] policeNPCPerStar = new string[0];

        /// <summary>
        /// Police car asked for when star i + 1 is gained; stars past the end use the last entry.
        /// </summary>
        [SerializeField] private CarForSpawn[] policeCarPerStar = new CarForSpawn[0];

        [Inject] private IPlayerManager playerManager;
        [Inject] private IPolicemanHolder[] policemanHolders;

        private readonly EventController<PoliceEvent, PoliceEventParametrs> eventController =
            new EventController<PoliceEvent, PoliceEventParametrs>();

        private readonly Queue<string> policePedestrianRequests = new Queue<string>();
        private readonly Queue<CarForSpawn> policeCarRequests = new Queue<CarForSpawn>();
        private List<IDPosition> policemenPositions = new List<IDPosition>();

        private SlowUpdateProc searchSlowUpdate;
        private int currentPoints;
        private int currentStars;
        private bool playerInSearchRadius;
        private Vector3 searchPosition;

        public void PostResolved()
        {
            searchSlowUpdate = new SlowUpdateProc(CheckPlayerInSearchRadius, searchCheckPeriod);
        }

        public int CurrentCriminalStars()
        {
            return currentStars;
        }

        public int MaxCriminalStars()
        {
            return starThresholds.Length;
        }

        public int CurrentCriminalPoints()
        {
            return currentPoints;
        }

        public int MaxCriminalPoints()
        {
            return starThresholds.Length > 0 ? starThresholds[starThresholds.Length - 1] : 0;
        }

        /// <summary>
        /// Clears the points, the stars and the police requests not yet handed out.
        /// </summary>
        public void ResetCriminalPoints()
        {
            currentPoints = 0;
            policePedestrianRequests.Clear();
            policeCarRequests.Clear();
            SetStars(0);
        }

        /// <summary>
        /// The points stay within 0 and MaxCriminalPoints.
        /// </summary>
        public void ChangeCriminalPoints(int amount)
        {
            currentPoints = Mathf.Clamp(currentPoints + amount, 0, MaxCriminalPoints());
            SetStars(GetStarsForPoints(currentPoints));
        }

        /// <summary>
        /// The last crime's place, or the player's position while a policeman sees him.
        /// </summary>
        public Vector3 SearchCriminalPosition()
        {
            return searchPosition;
        }

        /// <summary>
        /// The search position moves to the crime. injuredID does not change the points: the kind
        /// of crime alone sets them.
        /// </summary>
        public void PlayerCreateCriminal(Criminal criminalType, int injuredID, Vector3 positionCriminal)
        {
            searchPosition = positionCriminal;
            ChangeCriminalPoints(GetPointsForCriminal(criminalType));

            if (currentStars > 0)
            {
                WakePolicemen(positionCriminal);
            }
        }

        public bool PlayerInSearchRadius()
        {
            return playerInSearchRadius;
        }

        /// <summary>
        /// Hands out the oldest police car request, one per call.
        /// </summary>
        public bool NeedSpawnPoliceCar(out CarForSpawn carForSpawn)
        {
            return policeCarRequests.TryDequeue(out carForSpawn);
        }

        /// <summary>
        /// Hands out the oldest police walker request, one per call.
        /// </summary>
        public bool NeedSpawnPolicePedestrian(out string pedestrianId)
        {
            return policePedestrianRequests.TryDequeue(out pedestrianId);
        }

        public void AddListener<TA>(Action<PoliceEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : PoliceEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<PoliceEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : PoliceEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        private void FixedUpdate()
        {
            searchSlowUpdate?.ProceedOnFixedUpdate(-1f);
        }

        /// <summary>
        /// Runs only while the player is wanted.
        /// </summary>
        private void CheckPlayerInSearchRadius()
        {
            if (currentStars <= 0)
            {
                return;
            }

            Vector3 playerPosition = playerManager.GetPlayerPosition();
            bool found = IsAnyPolicemanNear(playerPosition);
            if (found)
            {
                searchPosition = playerPosition;
            }

            SetPlayerInSearchRadius(found);
        }

        private bool IsAnyPolicemanNear(Vector3 position)
        {
            float sqrRadius = searchRadius * searchRadius;
            for (int i = 0; i < policemanHolders.Length; i++)
            {
                policemenPositions.Clear();
                policemanHolders[i].GetAlivePolicemansPositions(ref policemenPositions);
                for (int j = 0; j < policemenPositions.Count; j++)
                {
                    if ((policemenPositions[j].pos - position).sqrMagnitude <= sqrRadius)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each holder is asked to wake its own policemen within the search radius of the point.
        /// </summary>
        private void WakePolicemen(Vector3 position)
        {
            float sqrRadius = searchRadius * searchRadius;
            for (int i = 0; i < policemanHolders.Length; i++)
            {
                policemenPositions.Clear();
                policemanHolders[i].GetAlivePolicemansPositions(ref policemenPositions);
                for (int j = 0; j < policemenPositions.Count; j++)
                {
                    if ((policemenPositions[j].pos - position).sqrMagnitude <= sqrRadius)
                    {
                        policemanHolders[i].MakePolicemanActive(policemenPositions[j].ID);
                    }
                }
            }
        }

        /// <summary>
        /// Each star gained queues its police walker and car. Losing every star also ends the
        /// search.
        /// </summary>
        private void SetStars(int stars)
        {
            if (stars == currentStars)
            {
                return;
            }

            for (int star = currentStars + 1; star <= stars; star++)
            {
                QueuePoliceRequests(star);
            }

            currentStars = stars;
            eventController.RaiseEvent<PoliceStarsChangeEvent>(GetEventParametrs());

            if (currentStars == 0)
            {
                SetPlayerInSearchRadius(false);
            }
        }

        private void SetPlayerInSearchRadius(bool inSearchRadius)
        {
            if (inSearchRadius == playerInSearchRadius)
            {
                return;
            }

            playerInSearchRadius = inSearchRadius;
            eventController.RaiseEvent<PolicePlayerInSearchRadiusEvent>(GetEventParametrs());
        }

        private void QueuePoliceRequests(int star)
        {
            if (policeNPCPerStar.Length > 0)
            {
                policePedestrianRequests.Enqueue(policeNPCPerStar[Mathf.Min(star, policeNPCPerStar.Length) - 1]);
            }

            if (policeCarPerStar.Length > 0)
            {
                policeCarRequests.Enqueue(policeCarPerStar[Mathf.Min(star, policeCarPerStar.Length) - 1]);
            }
        }

        private PoliceEventParametrs GetEventParametrs()
        {
            return new PoliceEventParametrs
            {
                CurrentStars = currentStars,
                PlayerInSearchRadius = playerInSearchRadius
            };
        }

        private int GetStarsForPoints(int points)
        {
            int stars = 0;
            while (stars < starThresholds.Length && points >= starThresholds[stars])
            {
                stars++;
            }

            return stars;
        }

        /// <summary>
        /// A kind without an entry gives no points.
        /// </summary>
        private int GetPointsForCriminal(Criminal criminalType)
        {
            for (int i = 0; i < criminalPoints.Length; i++)
            {
                if (criminalPoints[i].Criminal == criminalType)
                {
                    return criminalPoints[i].Points;
                }
            }

            return 0;
        }
    }
}
