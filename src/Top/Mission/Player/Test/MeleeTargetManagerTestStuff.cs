/*
 * Scene component that gives the melee target test its player position, model prefab, avatar and
 * presenter objects.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Player.Test
{
    public class MeleeTargetManagerTestStuff : MonoBehaviour
    {
        public Transform playerPos;
        public GameObject Model;
        public Avatar Avatar;

        public GameObject[] Presenters;
    }
}
