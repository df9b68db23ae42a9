/*
 * A scene test controller that moves and turns its own object from input events. Half a second
 * after Start it hands its renderers' materials to the camera manager, and it switches the camera
 * mode on the N or B key. The managers come from the scene context in Start. Switching mode also
 * ends the input subscription, and moveInput and rotateInput keep their last values, which Update
 * goes on applying.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Mission.Camera.Behaviour;
using UnityEngine;
using Input = UnityEngine.Input;

namespace Brarorix.Top.Mission.Camera.Test
{
    public class SimpleCameraTestPlayerController : MonoBehaviour
    {
        [SerializeField] private float moveSpeed = 1f;
        [SerializeField] private float rotationSpeed = 10f;
        private InjectroContext context;
        private IInputManager inputManager;
        private ICameraManager cameraManager;

        /// <summary>
        /// Guards against subscribing twice and against unsubscribing again in OnDestroy after a
        /// key press has already unsubscribed.
        /// </summary>
        private bool isSubscribedToInput;
        private float moveInput;
        private float rotateInput;

        private void Start()
        {
            context = SceneContext.Instance;
            inputManager = context.GetBean<IInputManager>();
            cameraManager = context.GetBean<ICameraManager>();
            cameraManager.SetCameraSensitivity(1f);
            // Runs 0.5 s later through Invoke; only renderers under this object at that moment are
            // collected.
            Invoke(nameof(SendMaterialsToCameraManager),0.5f);
            SubscribeToInput();
        }

        private void SendMaterialsToCameraManager()
        {
            List<Material> materialList = new List<Material>();
            MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in renderers)
            {
                // In Unity, Renderer.materials returns this renderer's own material instances, so
                // the manager receives per-object materials.
                Material[] materials = meshRenderer.materials;
                if (materials != null && materials.Length != 0)
                    materialList.AddRange(materials);
            }
            cameraManager.SetTransparencyAffectedMaterials(materialList);
        }

        private void OnDestroy()
        {
            UnSubscribeFromInput();
        }

        private void SubscribeToInput()
        {
            if (isSubscribedToInput)
                return;
            isSubscribedToInput = true;
            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, OnRotate, false);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, OnMove, false);
        }

        private void UnSubscribeFromInput()
        {
            if (!isSubscribedToInput)
                return;
            isSubscribedToInput = false;
            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, OnRotate);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, OnMove);
        }

        private void OnMove(float val)
        {
            moveInput = val;
        }

        private void OnRotate(float val)
        {
            rotateInput = val;
        }


        private void Update()
        {
            // Applied once per frame with no deltaTime scaling. Example: moveSpeed 1 at input 1
            // moves one unit along local z each frame, and rotationSpeed 10 at input 1 turns 10
            // degrees.
            transform.Translate(0, 0, moveInput * moveSpeed);
            transform.Rotate(0, rotateInput * rotationSpeed, 0);

            // GetKeyDown is true only on the press frame, and the else-if lets N win when both
            // keys go down in the same frame.
            if (Input.GetKeyDown("n"))
            {
                UnSubscribeFromInput();
                cameraManager.SetMode(CameraBehaviourNames.ThirdPersonCameraName, false);
            }
            else if (Input.GetKeyDown("b"))
            {
                UnSubscribeFromInput();
                cameraManager.SetMode(CameraBehaviourNames.OrbitCameraName, false);
            }
        }
    }
}
