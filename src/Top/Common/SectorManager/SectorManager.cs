using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Mission.Camera;
using UnityEngine;

namespace Brarorix.Top.Common.SectorManager
{
    /// <summary>
    /// Splits the ground plane (x, z) inside the set bounds into a 10×10 net of sectors, numbered
    /// column + 10·row from the minimum corner (column along x, row along z; height is not used).
    /// The 3×3 sectors around the camera's follow target are active. The set is checked again every
    /// second; sectors that join it are announced with SectorActivateEvent, then those that leave it
    /// with SectorDeactivateEvent.
    /// </summary>
    [Singleton]
    public class SectorManager : MonoBehaviour, ISectorManager, IPostResolved
    {
        private const int SectorsPerSide = 10;

        private const float CheckPeriod = 1f;

        private const string OutOfNetMessage = "Out of sector net";

        [SerializeField] private Bounds sectorNetBounds;

        [Inject] private ICameraManager cameraManager;

        // Made with the manager, so listeners can be added before PostResolved runs. Scene listeners
        // go with this scene's manager.
        private readonly EventController<SectorEvent, SectorEventParametrs> eventController =
            new EventController<SectorEvent, SectorEventParametrs>();

        private readonly List<int> activeSectors = new List<int>();

        private readonly List<int> newActiveSectors = new List<int>();

        private int centerSector;

        private SlowUpdateProc checkSlowUpdate;

        public void PostResolved()
        {
            checkSlowUpdate = new SlowUpdateProc(CheckActiveSectors, CheckPeriod);
            // The first set is taken silently; listeners read it with GetAllActiveSectors.
            centerSector = GetNearestSector(GetDynamicWorldCenter());
            FillAroundSectors(centerSector, activeSectors);
        }

        public bool IsInActiveSector(Vector3 pos)
        {
            return activeSectors.Contains(GetSector(pos));
        }

        /// <summary>
        /// Throws ArgumentException "Out of sector net" for a position outside the bounds in x or z.
        /// </summary>
        public int GetSector(Vector3 pos)
        {
            var min = sectorNetBounds.min;
            var max = sectorNetBounds.max;
            if (pos.x < min.x || pos.x > max.x || pos.z < min.z || pos.z > max.z)
            {
                throw new ArgumentException(OutOfNetMessage + ": " + pos);
            }

            return GetNearestSector(pos);
        }

        public int GetSectorCount()
        {
            return SectorsPerSide * SectorsPerSide;
        }

        /// <summary>
        /// The sector and its neighbours that lie in the net: nine, or fewer at an edge.
        /// </summary>
        public void GetAroundSectors(int centerSector, ref List<int> listForFill)
        {
            CheckSectorId(centerSector);
            if (listForFill == null)
            {
                listForFill = new List<int>();
            }

            FillAroundSectors(centerSector, listForFill);
        }

        public void GetAllActiveSectors(ref List<int> listForFill)
        {
            if (listForFill == null)
            {
                listForFill = new List<int>();
            }

            listForFill.Clear();
            listForFill.AddRange(activeSectors);
        }

        /// <summary>
        /// The camera's follow target, or the camera itself while it follows nothing.
        /// </summary>
        public Vector3 GetDynamicWorldCenter()
        {
            var target = cameraManager.GetFollowTarget();
            return target != null ? target.position : cameraManager.GetGameCameraPosition();
        }

        /// <summary>
        /// In sectors: neighbours along a side are 1 apart, diagonal neighbours about 1.41.
        /// </summary>
        public float DistanceBetweenSectors(int sector1, int sector2)
        {
            CheckSectorId(sector1);
            CheckSectorId(sector2);
            var column = (sector1 % SectorsPerSide) - (sector2 % SectorsPerSide);
            var row = (sector1 / SectorsPerSide) - (sector2 / SectorsPerSide);
            return Mathf.Sqrt(column * column + row * row);
        }

        /// <summary>
        /// The middle of the sector in x and z, at the height of the bounds' centre.
        /// </summary>
        public Vector3 GetSectorCenter(int sectorId)
        {
            CheckSectorId(sectorId);
            var min = sectorNetBounds.min;
            var sectorSize = GetSectorSize();
            return new Vector3(min.x + (sectorId % SectorsPerSide + 0.5f) * sectorSize.x,
                sectorNetBounds.center.y,
                min.z + (sectorId / SectorsPerSide + 0.5f) * sectorSize.y);
        }

        public void AddListener<TA>(Action<SectorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : SectorEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<SectorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : SectorEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        private void FixedUpdate()
        {
            checkSlowUpdate.ProceedOnFixedUpdate();
        }

        /// <summary>
        /// Moves the active 3×3 to the sector under the dynamic centre when that changed, and
        /// raises the events for the sectors that joined and left.
        /// </summary>
        private void CheckActiveSectors()
        {
            var sector = GetNearestSector(GetDynamicWorldCenter());
            if (sector == centerSector)
            {
                return;
            }

            centerSector = sector;
            FillAroundSectors(sector, newActiveSectors);

            var activated = new List<int>();
            for (var i = 0; i < newActiveSectors.Count; i++)
            {
                if (!activeSectors.Contains(newActiveSectors[i]))
                {
                    activated.Add(newActiveSectors[i]);
                }
            }

            var deactivated = new List<int>();
            for (var i = 0; i < activeSectors.Count; i++)
            {
                if (!newActiveSectors.Contains(activeSectors[i]))
                {
                    deactivated.Add(activeSectors[i]);
                }
            }

            activeSectors.Clear();
            activeSectors.AddRange(newActiveSectors);

            if (activated.Count > 0)
            {
                eventController.RaiseEvent<SectorActivateEvent>(new SectorEventParametrs { ReadOnlySectors = activated.AsReadOnly() });
            }

            if (deactivated.Count > 0)
            {
                eventController.RaiseEvent<SectorDeactivateEvent>(new SectorEventParametrs { ReadOnlySectors = deactivated.AsReadOnly() });
            }
        }

        private void FillAroundSectors(int centerSector, List<int> listForFill)
        {
            listForFill.Clear();
            var centerColumn = centerSector % SectorsPerSide;
            var centerRow = centerSector / SectorsPerSide;
            for (var row = centerRow - 1; row <= centerRow + 1; row++)
            {
                for (var column = centerColumn - 1; column <= centerColumn + 1; column++)
                {
                    if (row >= 0 && row < SectorsPerSide && column >= 0 && column < SectorsPerSide)
                    {
                        listForFill.Add(column + SectorsPerSide * row);
                    }
                }
            }
        }

        /// <summary>
        /// The sector under the position; a position off the net counts for the nearest edge
        /// sector, so the active set follows a target that leaves the net.
        /// </summary>
        private int GetNearestSector(Vector3 pos)
        {
            var min = sectorNetBounds.min;
            var sectorSize = GetSectorSize();
            var column = Mathf.Clamp(Mathf.FloorToInt((pos.x - min.x) / sectorSize.x), 0, SectorsPerSide - 1);
            var row = Mathf.Clamp(Mathf.FloorToInt((pos.z - min.z) / sectorSize.y), 0, SectorsPerSide - 1);
            return column + SectorsPerSide * row;
        }

        /// <summary>
        /// Size of one sector: x along world x, y along world z.
        /// </summary>
        private Vector2 GetSectorSize()
        {
            var size = sectorNetBounds.size;
            return new Vector2(size.x / SectorsPerSide, size.z / SectorsPerSide);
        }

        private void CheckSectorId(int sectorId)
        {
            if (sectorId < 0 || sectorId >= GetSectorCount())
            {
                throw new ArgumentException(OutOfNetMessage + ": sector " + sectorId);
            }
        }
    }
}
