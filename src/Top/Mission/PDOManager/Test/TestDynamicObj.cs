/*
 * Empty marker component that the tests search for to find the moving body.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class TestDynamicObj : MonoBehaviour
    {
    }
}
