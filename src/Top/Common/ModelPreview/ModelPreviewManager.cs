/*
 * Shows a 3D model in front of the UI camera so it appears inside a given RectTransform, and turns
 * it from input. StartShow takes a pooled container with two nested pivots and parents a pooled
 * model under the inner one; StopShow returns the model to the pool. Each Update picks one of
 * three modes: rotate from recent input, ease back to identity once input stops changing, then
 * sway randomly after the reset curve ends. After that it repositions the container from the
 * rect's size. PostResolved must run before any show, because it reads the curve lengths and
 * subscribes to input.
 */
using System;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.UICamera;
using UnityEngine;


namespace Brarorix.Top.Common.ModelPreview
{
    [Singleton]
    public class ModelPreviewManager : MonoBehaviour, IModelPreviewManager, IPostResolved
    {
        /// <summary>
        /// A 500 by 500 rect corresponds to a 2 by 2 collider when sizing the model.
        /// </summary>
        private const float ReferenceHeihgt = 500f;
        private const float ReferenceWidth = 500f;
        private const float ReferenceColliderHeihgt = 2f;
        private const float ReferenceColliderWidth = 2f;
        /// <summary>
        /// Distance factor applied to the scale when placing the container along the camera-to-rect
        /// line.
        /// </summary>
        private const float ReferenceMultipler = 6f;
        /// <summary>
        /// Input events whose magnitude is 0.2 or less do not replace the stored input.
        /// </summary>
        private const float VerticalInputFilter = 0.2f;
        private const float HorizontalInputFilter = 0.2f;
        /// <summary>
        /// Idle sway picks a random angle within plus or minus this many degrees on each axis.
        /// </summary>
        private const float IdleAngle = 10f;
        /// <summary>
        /// The camera-to-rect offset is divided by this, so its length is 1 when the rect lies
        /// exactly this far from the camera.
        /// </summary>
        private const float CanvasPlaneDistance = 100f;
        private const string ActionAnimationStateName = "Action";
        
        /// <summary>
        /// Scales the last accepted input by the time since it changed; the last key times of these
        /// curves also set the mode thresholds used in Update.
        /// </summary>
        public AnimationCurve HorizontalSpeedCurve;
        public AnimationCurve VerticalSpeedCurve;
        public AnimationCurve ResetSpeedCurve;
        public AnimationCurve IdleSpeedCurve;

        [Inject]
        private IInputManager inputManager;
        [Inject]
        private IPoolManager poolManager;
        [Inject] 
        private IUICameraManager uiCameraManager;

        [SerializeField]
        private Transform containerPrefab;

        private RectTransform targetRectTransform;
        private BoxCollider targetBoxCollider;
        private GameObject targetModel;
        private Animator targetAnimator;
        
        private Transform container;
        private Transform horizontalPivot;
        private Transform verticalPivot;
        
        /// <summary>
        /// The decayed input that drives rotation; it is recomputed each rotate frame from
        /// lastInput.
        /// </summary>
        private Vector2 input;
        /// <summary>
        /// Raw value of the last event that passed the filter on each axis.
        /// </summary>
        private Vector2 lastInput;
        private bool touchPadPressed;

        private float lastVerticalChangeInputTime;
        private float lastHorizontalChangeInputTime;
        
        private float maxRotateCurveTime;
        private float maxResetCurveTime;
        private float maxIdleCurveTime;
        /// <summary>
        /// Starts at MaxValue so a freshly shown model goes straight to idle sway until input
        /// arrives.
        /// </summary>
        private float resetTimer = float.MaxValue;
        private float timeForInputNotChanged = float.MaxValue;
        /// <summary>
        /// Time the current idle target was picked; set to MinValue during reset so the first idle
        /// frame picks a new target at once.
        /// </summary>
        private float lastIdleFrameTime;
        
        private Quaternion idleHorRot;
        private Quaternion idleVertRot;

        /// <summary>
        /// Rotation left by the last rotate frame, used as the starting point of the reset.
        /// </summary>
        private Quaternion lastHorRot;
        private Quaternion lastVertRot;

        private int actionHash;
        
        public void PostResolved()
        {
            // Last() requires each curve to have at least one key.
            float maxHorizontal = HorizontalSpeedCurve.keys.Last().time;
            float maxVertical = VerticalSpeedCurve.keys.Last().time;

            // Rotation stays active while the time since the last input change is within the
            // longer of the two speed curves.
            maxRotateCurveTime = Mathf.Max(maxHorizontal, maxVertical);
            maxResetCurveTime = ResetSpeedCurve.keys.Last().time;
            maxIdleCurveTime = IdleSpeedCurve.keys.Last().time;
            
            // Input handlers only store values and timestamps; Update applies them.
            inputManager.SubscribeToInputEvent(InputType.Horizontal, SetHorizontalInput);
            inputManager.SubscribeToInputEvent(InputType.Vertical, SetVerticalInput);
            inputManager.SubscribeToInputEvent(InputType.TouchPadPress, SetTouchPadPressedInput);

            actionHash = Animator.StringToHash(ActionAnimationStateName);
        }

        public void StartShow(GameObject modelPrefab, RectTransform place)
        {
            // With a null argument nothing changes, and any model already shown stays in place.
            if (modelPrefab == null || place == null)
            {
                return;
            }
            
            targetRectTransform = place;
            
            // The container must come first, because the model is parented to its vertical pivot.
            InitContainer();
            InitTargetModel(modelPrefab);
        }

        public void StopShow()
        {
            ReturnToPoolTargetModel();
        }

        public void TriggerModelAction()
        {
            // Models without an Animator in their hierarchy ignore the action trigger.
            if (targetAnimator != null)
            {
                targetAnimator.SetTrigger(actionHash);
            }
        }

        public GameObject GetTargetModel()
        {
            return targetModel;
        }

        private void Update()
        {
            // Without a model, no pivot is touched and no resize happens.
            if (null == targetModel)
            {
                return;
            }
            
            // Holding the touch pad resets all timers every frame, so the rotate branch stays
            // active and both speed curves are evaluated at time zero.
            if (touchPadPressed)
            {
                resetTimer = 0;
                timeForInputNotChanged = 0;
                lastVerticalChangeInputTime = Time.unscaledTime;
                lastHorizontalChangeInputTime = Time.unscaledTime;
            }

            timeForInputNotChanged += Time.unscaledDeltaTime;
            // Example: if the reset curve ends at 1 s, the model eases back for about 1 s and then
            // idle begins.
            if (resetTimer > maxResetCurveTime)
            {
                Idle();
            }
            else if (timeForInputNotChanged > maxRotateCurveTime)
            {
                // resetTimer grows only in this branch; once it passes the reset curve length, the
                // idle branch takes over.
                resetTimer += Time.unscaledDeltaTime;
                lastIdleFrameTime = float.MinValue;
                ResetRotation();
            }
            else
            {
                // Passes input by value, so this frame turns by the decayed value from the
                // previous frame before input is recomputed.
                RotateForInput(input, lastHorizontalChangeInputTime, lastVerticalChangeInputTime);
            }

            // Runs in every mode so the model follows any move or resize of the rect.
            ResizeModel();
        }
        
        private void Idle()
        {
            // Picks a new random target once per idle curve length. Within each cycle both pivots
            // blend from identity toward that target by the curve value.
            if (Time.unscaledTime - lastIdleFrameTime > maxIdleCurveTime)
            {
                idleHorRot = Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(-IdleAngle, IdleAngle));
                idleVertRot = Quaternion.Euler(Vector3.right * UnityEngine.Random.Range(-IdleAngle, IdleAngle));
                lastIdleFrameTime = Time.unscaledTime;
            }

            horizontalPivot.localRotation = Quaternion.Slerp(Quaternion.identity, idleHorRot,
                IdleSpeedCurve.Evaluate(Time.unscaledTime - lastIdleFrameTime));
            verticalPivot.localRotation = Quaternion.Slerp(Quaternion.identity, idleVertRot,
                IdleSpeedCurve.Evaluate(Time.unscaledTime - lastIdleFrameTime));
        }
        
        private void ResetRotation()
        {
            // At resetTimer 0 this gives the last input rotation; at the curve's value 1 it gives
            // identity.
            horizontalPivot.localRotation =
                Quaternion.Slerp(lastHorRot, Quaternion.identity, ResetSpeedCurve.Evaluate(resetTimer));
            verticalPivot.localRotation =
                Quaternion.Slerp(lastVertRot, Quaternion.identity, ResetSpeedCurve.Evaluate(resetTimer));
        }

        private void RotateForInput(Vector2 rotateInput, float horizontalChangeInputTime,
            float verticalChangeInputTime)
        {
            RotateForInput(rotateInput, horizontalChangeInputTime, verticalChangeInputTime, HorizontalSpeedCurve,
                VerticalSpeedCurve);
        }

        private void RotateForInput(Vector2 rotateInput, float horizontalChangeInputTime,
            float verticalChangeInputTime, AnimationCurve horizontalCurve, AnimationCurve verticaCurve)
        {
            // Example: with lastInput.x 1 and a curve value of 0.5 at 0.3 s after the last change,
            // input.x becomes 0.5.
            input.x = lastInput.x * horizontalCurve.Evaluate(Time.unscaledTime - horizontalChangeInputTime);
            input.y = lastInput.y * verticaCurve.Evaluate(Time.unscaledTime - verticalChangeInputTime);

            // Flips the sign of vertical turning when the inner pivot's right axis points within
            // 90 degrees of the camera's right direction.
            float invert = Vector3.Angle(verticalPivot.rotation * Vector3.right,
                uiCameraManager.GetCameraRightDirection()) < 90
                ? -1
                : 1;

            // Turns by the input in degrees per frame, not scaled by frame time.
            lastHorRot = horizontalPivot.localRotation *
                         Quaternion.Euler(Vector3.up * rotateInput.x);
            lastVertRot = verticalPivot.localRotation * Quaternion.Euler(Vector3.right * rotateInput.y * invert);

            horizontalPivot.localRotation = lastHorRot;
            verticalPivot.localRotation = lastVertRot;
        }

        private void SetHorizontalInput(float value)
        {
            // Every event, even one that gets filtered, keeps rotate mode alive. Only values above
            // 0.2 replace lastInput and restart the reset.
            timeForInputNotChanged = 0;
            
            if (Math.Abs(value)  <= HorizontalInputFilter)
            {
                return;
            }
            
            lastHorizontalChangeInputTime = Time.unscaledTime;
            lastInput.x = value;
            resetTimer = 0f;
        }

        private void SetVerticalInput(float value)
        {
            timeForInputNotChanged = 0;
            
            if (Math.Abs(value)  <= VerticalInputFilter)
            {
                return;
            }
            
            lastVerticalChangeInputTime = Time.unscaledTime;

            lastInput.y = value;
            resetTimer = 0f;
        }

        private void SetTouchPadPressedInput(float value)
        {
            // Any positive value counts as pressed; zero or less counts as released.
            touchPadPressed = value > 0f;
        }

        private void ReturnToPoolTargetModel()
        {
            // Makes repeated StopShow calls harmless.
            if (null == targetModel)
            {
                return;
            }
            
            poolManager.ReturnToPool(targetModel);
            // Clearing the field stops Update from moving the returned object.
            targetModel = null;
        }

        private void ResizeModel()
        {
            Vector3 cameraPos = uiCameraManager.GetCameraPosition();
            // Points from the camera toward the rect, scaled down by the assumed canvas distance.
            Vector3 normalVectorToContainer = (targetRectTransform.transform.position - cameraPos) / CanvasPlaneDistance;

            Vector2 rectSize = targetRectTransform.rect.size;
            Vector3 colliderSize = targetBoxCollider.size;
            Vector3 center = targetBoxCollider.center;
            
            Vector2 referenceColliderSize = Vector2.zero;

            // Example: a 250 by 500 rect gives a reference collider of 1 by 2.
            referenceColliderSize.x = ReferenceColliderWidth * rectSize.x / ReferenceWidth;
            referenceColliderSize.y = ReferenceColliderHeihgt * rectSize.y / ReferenceHeihgt;

            // Width uses the larger of the collider's x and z, so the fit holds whichever side
            // faces the camera. Example: a 3x1x1 collider in that rect gives scalerX 3 and scalerY
            // 0.5.
            float scalerX = colliderSize.x > colliderSize.z ? colliderSize.x / referenceColliderSize.x : colliderSize.z / referenceColliderSize.x;
            float scalerY = colliderSize.y / referenceColliderSize.y;

            float scale = Mathf.Max(scalerX, scalerY);

            // Larger models sit farther from the camera so they fit the rect; in the example above
            // the scale is 3, giving 18 unit steps. The collider center is subtracted to center
            // the model.
            container.position = normalVectorToContainer * (ReferenceMultipler * scale) + cameraPos - center;
        }
        
        private void InitContainer()
        {
            // The container comes from the pool once and is reused by later shows; StopShow does
            // not return it.
            if (null == container)
            {
                container = poolManager.GetFromPool(containerPrefab);
            }

            // The container prefab needs the horizontal pivot as child 0, with the vertical pivot
            // as that pivot's child 0.
            horizontalPivot = container.GetChild(0);
            verticalPivot = horizontalPivot.GetChild(0);

            horizontalPivot.localRotation = Quaternion.identity;
            verticalPivot.localRotation = Quaternion.identity;
        }

        private void InitTargetModel(GameObject modelPrefab)
        {
            // Any model already shown goes back to the pool before the new one is taken.
            ReturnToPoolTargetModel();
            
            targetModel = poolManager.GetFromPool(modelPrefab);
            targetAnimator = targetModel.GetComponentInChildren<Animator>();
            // The model's root must carry a BoxCollider, because both the turn below and
            // ResizeModel read it.
            targetBoxCollider = targetModel.GetComponent<BoxCollider>();
            targetModel.transform.SetParent(verticalPivot);
            targetModel.transform.localPosition = Vector3.zero;

            // Turns the model 90 degrees about Y when its collider is not wider in x than in z,
            // including equal sizes; otherwise it turns 1 degree.
            Vector3 rotation = Vector3.up * (targetBoxCollider.size.x > targetBoxCollider.size.z ? 1 : 90);
            targetModel.transform.localRotation = Quaternion.identity * Quaternion.Euler(rotation);
        }
    }

}
