/*
 * Single-method bean contract that takes one GameObject to combine skinned meshes within.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
namespace Brarorix.Top.Mission.MeshCombiner
{
    public interface ISkinnedMeshCombiner : IBean
    {
        void CombineSkinMeshes(GameObject skinMeshInside);
    }
}
