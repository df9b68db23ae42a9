/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Ambient
{
    public class AmbientAreaEditor : MonoBehaviour
    {
    }
}
