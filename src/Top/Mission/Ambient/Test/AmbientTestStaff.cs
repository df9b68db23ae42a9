/*
 * A scene component that holds the ambient database asset the ambient test reads location data
 * from.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Ambient.Test
{
    public class AmbientTestStaff : MonoBehaviour
    {
        public AmbientDatabase Database;
    }
}
