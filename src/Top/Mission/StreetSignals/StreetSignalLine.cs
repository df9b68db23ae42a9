/*
 * Applies one open or closed state to a single signal line. Its car and pedestrian colliders are
 * switched on opposite phases, and its car and pedestrian lights show opposite colors.
 * StreetIntersection calls SetState on each of its lines: open for the active line, closed for the
 * others. Two gizmo routines mark each collider's position with an icon and paint box colliders in
 * the phase colors.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Injectro.Core;
using UnityEngine;


namespace Brarorix.Top.Mission.StreetSignals
{
    
    public class StreetSignalLine : MonoBehaviour 
    {
        [SerializeField] private List<Collider> carsColliders = new List<Collider>();
        [SerializeField] private List<Collider> pedestriansColliders = new List<Collider>();
        
        [SerializeField] private List<StreetSignalLights> carLights = new List<StreetSignalLights>();
        [SerializeField] private List<StreetSignalLights> pedestriansLights = new List<StreetSignalLights>();

        
        /// <summary>
        /// With freeForCar true, car colliders go off, pedestrian colliders on, car lights green
        /// and pedestrian lights red; false reverses each of these.
        /// </summary>
        public void SetState(bool freeForCar)
        {
            int count = carsColliders.Count;
            for (int i = 0; i < count; i++)
            {
                // Car colliders are enabled while the line is closed to cars.
                carsColliders[i].enabled = !freeForCar;
            }
            
            count = pedestriansColliders.Count;
            for (int i = 0; i < count; i++)
            {
                // Pedestrian colliders follow the opposite phase and are enabled while cars have
                // the line.
                pedestriansColliders[i].enabled = freeForCar;
            }
            
            count = carLights.Count;
            for (int i = 0; i < count; i++)
            {
                StreetSignalLights signalLight = carLights[i];
                if (freeForCar)
                {
                   signalLight.SetStatus(StreetSignalLights.Status.GREEN);
                }
                else
                {
                    signalLight.SetStatus(StreetSignalLights.Status.RED);
                }
                
            }
            
            count = pedestriansLights.Count;
            for (int i = 0; i < count; i++)
            {
                StreetSignalLights signalLight = pedestriansLights[i];
                if (freeForCar)
                {
                    signalLight.SetStatus(StreetSignalLights.Status.RED);
                }
                else
                {
                    signalLight.SetStatus(StreetSignalLights.Status.GREEN);
                }
            }
        }
        
        private void OnDrawGizmos()
        {
            foreach (Collider collider in carsColliders)
            {
                // Gizmos.DrawIcon looks up the named icon image in the project's Gizmos folder and
                // draws it at the collider's transform; true lets the icon scale with distance.
                Gizmos.DrawIcon(collider.transform.position, "CarIcon", true);
            }
            
            foreach (Collider collider in pedestriansColliders)
            {
                Gizmos.DrawIcon(collider.transform.position, "PeopleIcon", true);
            }
        }
        
        /// <summary>
        /// Gizmo calls only draw during Unity's gizmo pass, so this method draws only when called
        /// from such a callback. The colors mirror SetState: green for the side allowed to move,
        /// red for the side that is not.
        /// </summary>
        public void DrawColliders(bool freeForCar)
        {
            Gizmos.color = freeForCar ? Color.red : Color.green;
            foreach (Collider collider in pedestriansColliders)
            {
                // Only box colliders are drawn; other collider shapes are skipped.
                BoxCollider boxCollider = collider as BoxCollider;
                if (boxCollider != null)
                {
                    // The matrix maps the collider's local center and size into world space,
                    // including the transform's rotation and scale.
                    Gizmos.matrix = boxCollider.transform.localToWorldMatrix;
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                }
            }
            
            Gizmos.color = freeForCar ?  Color.green : Color.red;
            foreach (Collider collider in carsColliders)
            {
                BoxCollider boxCollider = collider as BoxCollider;
                if (boxCollider != null)
                {
                    Gizmos.matrix = boxCollider.transform.localToWorldMatrix;
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                }
            }
        }
    }
}
