/*
 * Map contract: canvases report focus, icons and circles are placed by integer id, and presses
 * resolve to an icon's type and id. Icon types can be hidden or shown in bulk, and viewport
 * positions convert to world XZ.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Map
{
    public enum MapIconState
    {
        Flat,
        LookOnCamera
    }

    /// <summary>
    /// Values are grouped by tens: police at 30 and 31, property at 50 and 51, quest lines from 70
    /// to 72, and quest-spawned and place icons from 100 to 105.
    /// </summary>
    public enum MapIconType
    {
        None = 0,
        PlayerIcon = 10, //player
        RedDot = 20, //red dot

        PoliceCar = 30, //police car
        PoliceMan = 31, //police man

        StartQuestPoint = 40,
        
        NotBoughtProperty = 50,//not bought prop
        MyProperty = 51,//my property icon

        QuestTarget = 60,
        QuestLine1 = 70,
        QuestLine2 = 71,
        QuestLine3 = 72,

        QuestSpawnedEnemyCar = 100,//for spawned vehicle
        QuestSpawnedPlayerCar = 101,
        QuestSpawnedEnemyNPC = 102, 
        
        PlayerHome = 103,
        HelicopterPlace = 104,
        TankPlace = 105,
    }

    /// <summary>
    /// Serializable, so a static icon's type and anchor Transform can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public struct StaticMapIcon
    {
        public MapIconType IconType;
        public Transform IconPlace;
    }

    public enum MapCameraState
    {
        Ortho,
        Perspective
    }

    public interface IMapManager : IBean
    {
        void MapCanvasInFocus(MapCanvas mapCanvas);
        void MapCanvasLostFocus(MapCanvas mapCanvas);
        void SetMapRotation(float yRotation);

        void InitMapCanvas(RawImage mapImage);
        void SetCenterTarget(int id);
        void SetMapIcon(int id, MapIconType iconType, Vector3 position, Quaternion rotation);
        void SetMapIconCircle(int id, Vector3 position, float radius, Color col);

        /// <summary>
        /// Returns whether a mark was found at the viewport position; the type and id come back as
        /// out results.
        /// </summary>
        bool GetPressedMark(Vector3 viewPortPosition, out MapIconType type, out int id);

        void HideIcons(MapIconType[] types);
        void ShowIcons(MapIconType[] types);
        void ResetHidedIcons();
        
        bool IsHaveMap();

        void SetHighlitedMarkID(int id);

        Vector3 MapViewportToWorldXZ(Vector3 viewportPosition);
    }
}
