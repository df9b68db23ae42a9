/*
 * Empty MonoBehaviour with no fields or methods, used only as a marker on its GameObject.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX.Test {
    public class UICameraPseudoTag : MonoBehaviour {
    }
}
