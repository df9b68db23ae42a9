/*
 * Component that only holds an inspector-set array of StaticMapIcon references.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Map
{
    public class StaticMapIconsHelper : MonoBehaviour
    {
        public StaticMapIcon[] StaticIcons;
    }
}
