/*
 * Animates tank tracks and wheels from suspension data on each ProcessUpdate call. For every entry
 * it computes the wheel centre from the Suspension state, moves the wheel mesh and its track bone
 * there, and spins the wheel by its RPM. The RPMs are averaged to scroll the track texture through
 * a shader float. trackOffset keeps growing across calls, and the steps scale with Time.deltaTime,
 * so the method is meant to run once per frame.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
    public class TracksVisualisator : MonoBehaviour
    {
        /// <summary>
        /// Passed to SetFloat as a string, so the property is looked up by name each time.
        /// </summary>
        private const string UVOffsetXShaderPropertyName = "_UVOffsetX";
        
        /// <summary>
        /// Scales RPM to texture offset: an average rawRPM of 600 over a 0.02 s frame adds 600 ×
        /// 0.02 × 0.005 = 0.06.
        /// </summary>
        private const float TrackRotationSpeed = 0.005f;
        
        [SerializeField] private VisualisationContent[] visualisationContents;
        [SerializeField] private float yTrackOffset = 0.1f;
        [SerializeField] private Renderer[] trackRenderers;

        private MaterialPropertyBlock materialPropertyBlock;

        private float trackOffset;

        public void ProcessUpdate()
        {
            float trackSpeed = 0;

            for (int i = 0; i < visualisationContents.Length; i++)
            {
                var visualisationContent = visualisationContents[i];

                // track and wheel visualization loop
                Vector3 wheelPosVec =
                    visualisationContent.Suspension.maxCompressPoint + visualisationContent.Suspension.springDirection * visualisationContent.Suspension.suspensionDistance *
                    visualisationContent.Suspension.wheel.travelDist + visualisationContent.Suspension.upDir * Mathf.Pow(Mathf.Max(Mathf.Abs(Mathf.Sin(visualisationContent.Suspension.sideAngle * Mathf.Deg2Rad)), 
                                                                                                              Mathf.Abs(Mathf.Sin(visualisationContent.Suspension.casterAngle * Mathf.Deg2Rad))), 2) *
                    visualisationContent.Suspension.wheel.actualRadius - visualisationContent.Suspension.pivotOffset * visualisationContent.Suspension.forwardDir +
                    visualisationContent.Suspension.pivotOffset * visualisationContent.Suspension.transform.TransformDirection(Mathf.Sin(transform.localEulerAngles.y * Mathf.Deg2Rad),
                                                                                                     0f, Mathf.Cos(transform.localEulerAngles.y * Mathf.Deg2Rad));
                // The bone sits one radius below the wheel centre, at the contact side, and both
                // bone and wheel shift by yTrackOffset so they stay aligned.
                visualisationContent.TrackBone.position = wheelPosVec - visualisationContent.Suspension.upDir * visualisationContent.Suspension.wheel.actualRadius + visualisationContent.Suspension.upDir * yTrackOffset;
                visualisationContent.WheelModel.position = wheelPosVec + visualisationContent.Suspension.upDir * yTrackOffset;

                // The angle in degrees is rawRPM × flippedSideFactor × deltaTime, about the
                // wheel's own up axis (Rotate defaults to local space).
                visualisationContent.WheelModel.Rotate(Vector3.up, (visualisationContent.Suspension.wheel.rawRPM * visualisationContent.Suspension.flippedSideFactor) * Time.deltaTime);

                trackSpeed += visualisationContent.Suspension.wheel.rawRPM;
            }

            // Needs at least one entry: with none, 0 / 0 gives NaN, which would then carry into
            // trackOffset.
            trackSpeed /= visualisationContents.Length;

            trackOffset += trackSpeed * Time.deltaTime * TrackRotationSpeed;
            
            if (materialPropertyBlock == null)
            {
                materialPropertyBlock = new MaterialPropertyBlock();
            }
            
            for (int i = 0; i < trackRenderers.Length; i++)
            {
                var rend = trackRenderers[i];
                // Fetches the existing block so other per-renderer overrides survive; only the UV
                // offset is replaced.
                rend.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetFloat(UVOffsetXShaderPropertyName, trackOffset);
                rend.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }

    [Serializable]
    public class VisualisationContent
    {
        public Brarorix.Top.Mission.VehicleControl.Suspension Suspension;
        public Transform WheelModel;
        public Transform TrackBone;
    }
}
