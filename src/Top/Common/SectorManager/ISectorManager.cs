/*
 * Sector contract: it maps world positions to integer sector ids, reports the sector count,
 * neighbours, active sectors, centres and distances, and raises SectorEvent notifications carrying
 * a sector list.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission;
using UnityEngine;

namespace Brarorix.Top.Common.SectorManager
{
    public interface ISectorManager : IBean, IEventController<SectorEvent, SectorEventParametrs>
    {
        bool IsInActiveSector(Vector3 pos);
        int GetSector(Vector3 pos);
        int GetSectorCount();
        /// <summary>
        /// Fills the caller-supplied list passed by ref rather than returning a new one.
        /// </summary>
        void GetAroundSectors(int centerSector, ref List<int> listForFill);
        void GetAllActiveSectors(ref List<int> listForFill);
        Vector3 GetDynamicWorldCenter();
        float DistanceBetweenSectors(int sector1, int sector2);
        Vector3 GetSectorCenter(int sectorId);
    }

    public struct SectorEventParametrs
    {
        public IList<int> ReadOnlySectors;
    }
}
