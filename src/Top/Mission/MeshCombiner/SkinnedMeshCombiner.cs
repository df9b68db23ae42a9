/*
 * Merges the skinned mesh renderers under a GameObject into one new skinned renderer per shared
 * material. CombineSkinMeshes queues a request, ignoring an object that is already queued,
 * re-enables the child renderers and destroys renderers made by an earlier combine. Update handles
 * each request once at least one frame's delta has passed since it was queued. ProcessCombineMesh
 * then groups meshes and bone weights by material, hides the originals and builds the merged
 * renderers from the first renderer's bones, bind poses and root bone. The two dictionaries are
 * scratch state shared across calls, and the set remembers merged renderers so a later combine
 * replaces them.
 */
using Brarorix.Injectro.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brarorix.Top.Mission.MeshCombiner
{
    [Singleton]
    public class SkinnedMeshCombiner : MonoBehaviour, ISkinnedMeshCombiner
    {
        /// <summary>
        /// Renderers this component created; a later combine on the same object destroys them
        /// instead of merging them again.
        /// </summary>
        private readonly HashSet<SkinnedMeshRenderer> combinedMeshRenderers = new HashSet<SkinnedMeshRenderer>();
        private readonly IDictionary<Material, List<CombineInstance>> combinesByMat = new Dictionary<Material, List<CombineInstance>>();
        private readonly IDictionary<Material, List<BoneWeight>> boneWeightsByMat = new Dictionary<Material, List<BoneWeight>>();
        private readonly List<CombineRequest> combineRequests = new List<CombineRequest>(2);

        public void CombineSkinMeshes(GameObject skinMeshInside)
        {
            foreach (var combineRequest in combineRequests)
            {
                if (combineRequest.Obj != skinMeshInside) continue;
                // A second call for an object still waiting in the queue is dropped.
                return;
            }

            var renderers = new List<SkinnedMeshRenderer>(5);
            skinMeshInside.GetComponentsInChildren(renderers);
            // With no renderers, nothing is queued and only an error is logged.
            if (renderers.Count < 1)
            {
                Debug.LogError("No skinedMeshRenders found inside " + skinMeshInside.name);
                return;
            }

            //Exclude existing combined meshes
            for (int i = renderers.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so removing entries keeps the remaining indices valid.
                SkinnedMeshRenderer meshRenderer = renderers[i];
                // Renderers hidden by an earlier combine are shown again so they can be merged
                // anew.
                meshRenderer.enabled = true;
                if (combinedMeshRenderers.Contains(meshRenderer))
                {
                    // Removing a merged renderer from the list keeps it out of this request, even
                    // though Unity finishes destroying it later.
                    Destroy(meshRenderer.gameObject);
                    combinedMeshRenderers.Remove(meshRenderer);
                    renderers.Remove(meshRenderer);
                }
            }

            // The list is stored and read later in Update, so it must not be reused by the caller.
            combineRequests.Add(new CombineRequest
            {
                Obj = skinMeshInside,
                CreateTime = Time.time,
                SkinnedMeshRenderers = renderers
            });
        }

        private void Update()
        {
            if (combineRequests.Count == 0) return;
            for (int i = combineRequests.Count - 1; i >= 0; i--)
            {
                CombineRequest combineRequest = combineRequests[i];
                // For example, a request queued at 10.000 with a delta of 0.016 is skipped that
                // frame and handled at about 10.016.
                if (Time.time - combineRequest.CreateTime < Time.deltaTime) continue;
                ProcessCombineMesh(combineRequest.Obj, combineRequest.SkinnedMeshRenderers);
                // The backwards loop keeps removal during iteration safe.
                combineRequests.Remove(combineRequest);
            }
        }

        private void ProcessCombineMesh(GameObject skinMeshInside, List<SkinnedMeshRenderer> smRenderers)
        {
            // Cleared on every call because the dictionaries are shared between requests.
            combinesByMat.Clear();
            boneWeightsByMat.Clear();

            // Collect Combine Instances and boneWeights and sort them 
            // by the share materials of each combineInstance

            for (var i = 0; i < smRenderers.Count; i++)
            {
                var smr = smRenderers[i];
                // A renderer with several submeshes is skipped; it stays enabled and is not
                // merged.
                if (smr.sharedMesh.subMeshCount > 1)
                {
                    Debug.LogWarning("SkinnedMeshCombiner is not suittable for SkinnedMeshes with SubMeshes inside. Please remove all submeshes.");
                    continue;
                }
                var mat = smr.sharedMaterial;

                // Renderers that share a material go into one group and become one merged mesh.
                if (!combinesByMat.TryGetValue(mat, out var combines))
                {
                    combines = new List<CombineInstance>();
                    combinesByMat.Add(mat, combines);
                }
                if (!boneWeightsByMat.TryGetValue(mat, out var boneWeights))
                {
                    boneWeights = new List<BoneWeight>();
                    boneWeightsByMat.Add(mat, boneWeights);
                }

                // Collect all boneWeights of this skinnedMeshRenderer
                boneWeights.AddRange(smr.sharedMesh.boneWeights);

                // Collect all combineInstances of this skinnedMeshRenderers
                var ci = new CombineInstance()
                {
                    mesh = smr.sharedMesh,
                    transform = Matrix4x4.identity
                };
                // The identity transform keeps each mesh's vertices in its own mesh space.
                combines.Add(ci);

                // hide orginal mesh
                smr.enabled = false;
            }

            // get bones from first skinnedMeshRenderer
            // and collect boneBindPoses
            var firstSkinnedMeshRenderer = smRenderers[0];
            // The weights from every renderer index into this one bone array, so merging is only
            // correct when all renderers share the first renderer's bone order.
            var bones = firstSkinnedMeshRenderer.bones;
            // The loop reads bindposes[i] for each bone, so the first mesh needs at least as many
            // bind poses as its renderer has bones.
            var bindPoses = new Matrix4x4[bones.Length];

            for (var i = 0; i < bones.Length; i++)
            {
                bindPoses[i] = firstSkinnedMeshRenderer.sharedMesh.bindposes[i];
            }

            var materials = combinesByMat.Keys;
            foreach (var mat in materials)
            {
                // Each material gets a child named after it, placed at the parent's origin with no
                // rotation.
                var materialized = new GameObject
                {
                    transform =
                    {
                        parent = skinMeshInside.transform,
                        localPosition = Vector3.zero,
                        localRotation = Quaternion.identity
                    },
                    name = mat.name
                };


                // create a new SkinnedMeshRenderer to hold the
                // combined mesh
                var smr = materialized.AddComponent<SkinnedMeshRenderer>();

                // create the mesh that will hold the combined result
                smr.sharedMesh = new Mesh();
                // Because mergeSubMeshes is true, the result is a single submesh, which matches
                // the single material assigned next.
                var combine = combinesByMat[mat].ToArray();

                // combine meshes with the same material into one
                smr.sharedMesh.CombineMeshes(combine, true, true);

                smr.sharedMaterial = mat;

                // add bones that affect the new skinnedMeshRenderer
                // from the old skinnedMeshRenderers
                smr.bones = bones.ToArray();

                // combine the BoneWeights from the old skinnedMeshRenderers
                smr.sharedMesh.boneWeights = boneWeightsByMat[mat].ToArray();

                // copy bindposes to smr.sharedMesh.bindposes from the prepared array
                smr.sharedMesh.bindposes = bindPoses;

                // finish the Mesh by recalculating the bounds
                smr.sharedMesh.RecalculateBounds();

                // we may use the rootBones from the old skinnedMeshRenderers
                smr.rootBone = firstSkinnedMeshRenderer.rootBone;

                // Recorded so the next combine on this object destroys this renderer first.
                combinedMeshRenderers.Add(smr);
            }
        }

        #region Structs

        /// <summary>
        /// A queued combine: the target object, the time it was queued and the renderers to merge.
        /// </summary>
        struct CombineRequest
        {
            public GameObject Obj;
            public float CreateTime;
            public List<SkinnedMeshRenderer> SkinnedMeshRenderers;
        }

        #endregion
    }
}
