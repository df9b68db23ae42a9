using UnityEngine;

namespace Brarorix.Top.Mission.PlayerShoot
{
    /// <summary>
    /// Marks a part of a model that a shot can hit, and which body part it is.
    /// </summary>
    public class Hittable : MonoBehaviour
    {
        public BodyPartType BodyPart = BodyPartType.Body;
    }
}
