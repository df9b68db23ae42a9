/*
 * Drives the game camera as a singleton. Once dependencies are injected, PostResolved loads
 * preferences, registers every child ICameraBehaviour by name, finds a camera, sets clip planes
 * and activates the first behaviour found. Input callbacks store a sensitivity-scaled look vector.
 * LateUpdate passes that vector, corrected by the AimAssistController when enabled, to the active
 * behaviour, which returns the next CameraPosture; EffectHandler then adds rotation and FOV.
 * FixedUpdate refreshes map rotation, follow-target speed and a cached crosshair raycast, and
 * SetMode swaps behaviours, optionally starting a smoothed transition.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
	[Singleton]
	[PostResolveDependency(new Type[] {
		typeof(IInputManager),
		typeof(ICurrentActorProcessor)
	})]
	public class CameraManager : MonoBehaviour, ICameraManager, IBean, IPostResolved, IAimAssistManager
	{

		#region Constants

		public const float DefaultCameraSensitivityValue = 1f;

		// Lower and upper bounds that SetCameraSensitivity clamps to; the lower one is also used
		// in CameraTransform.Interpolate as the fixed smooth time for the field of view.
		public const float MinCameraSensivityValue = 0.05f;

		public const float MaxCameraSensivityValue = 1f;

		public const float MaxFocusDistance = 30f;

		public const float LowCityCameraFarClip = 1500f;

		// The low-city camera starts this far before the main camera's far plane, so the two
		// ranges overlap; with a main far plane of 500 it draws from 480 to LowCityCameraFarClip.
		public const float LowCityCameraNearClipDifference = 20f;

		// Base smooth time for the transition's position and rotation damping; TransitionTimeMax
		// is the number of seconds over which that smooth time is scaled down to zero.
		public const float TransitionSpeed = 0.1f;

		public const float TransitionTimeMax = 1f;

		#endregion

		#region Unity interface

		public Transform FollowTarget;
		public UnityEngine.Camera UnityCamera;

		// Optional second camera; when assigned it takes the clear flags and background color
		// instead of UnityCamera, and it shares the field of view.
		public UnityEngine.Camera UnityLowCityCamera;

		// Behaviours keyed by GetName(), filled once in InitiateBehaviours; Dictionary.Add throws
		// if two children report the same name.
		private Dictionary<string, ICameraBehaviour> initiatedMods = new Dictionary<string, ICameraBehaviour>();

		private ICameraBehaviour defaultBehaviour;
		private ICameraBehaviour currentBehaviour;

		// Look input already multiplied by sensitivity, written by the input callbacks and read
		// each LateUpdate.
		private Vector2 input;

		// Carried between frames: each LateUpdate passes the previous posture to the behaviour and
		// stores what it returns.
		private CameraPosture currentPosture;

		// Viewport point with x and y in [0,1] and z at the near clip plane; it starts at screen
		// center in PostResolved.
		private Vector3 crosshairPosition;

		//Effects FOV modificators
		private CameraFovController cameraFovController;


		//AimAssist sistem
		private AimAssistController aimAssistController;
		#endregion

		#region Singleton dependency

		#region Inject

		[SerializeField]
		private TransparencyProcessInfo transparancyProcessInfo;

		[SerializeField]
		private LayerMask focusLayerMask;

		
		
		[Inject]
		private IInputManager inputManager;

		[Inject]
		private ICameraDummy cameraDummy;

		[Inject]
		private IMapManager mapManager;
		
		[Inject]
		private IQualityManager qualityManager;
		
		[Inject]
		private IWaterManager waterManager;

		[Inject] private IPreferenceManager preferenceManager;
		
		[Inject] private ICanvasManager canvasManager;

		[Inject] private INPCManager npcManager;
		[Inject] private IPedestrianManager pedestrianManager;

		#endregion



		#endregion

		#region Private methods

		private CameraBehaviourReferences behaviourReferences;
		
		private ICameraBehaviour[] cachedBehaviours;

		private float cameraSensivityMultiplier;

		private float cameraTargetSpeed;

		private Vector3 cameraTargetLastPos;

		private EffectHandler effectHandler = new EffectHandler();

		private TransparencyHandler transparencyHandler = new TransparencyHandler();

		private CameraRayResult lastFocus;
		
		private bool useAimAssist;
		#region Transition

		// Smoothed copy of the camera's position, rotation and FOV, used for transitions. It
		// starts from the camera state when a transition begins, damps each frame toward the
		// transform LateUpdate just computed, and writes the damped values back to the camera.
		private struct CameraTransform
		{
			private const float epsylon = 0.1f;
			private Vector3 pos;
			private Quaternion rot;
			private float fov;
			private Vector3 posVel;
			private Vector3 rotVel;
			private float fovVel;
			private float timeout;
			private float speedRatio;

			public CameraTransform(UnityEngine.Camera cam)
			{
				this.pos = cam.transform.position;
				this.rot = cam.transform.rotation;
				this.fov = cam.fieldOfView;
				this.posVel = Vector3.zero;
				this.rotVel = Vector3.zero;
				this.fovVel = 0f;
				this.timeout = 0f;
				this.speedRatio = 1f;
			}

			public bool Interpolate(UnityEngine.Camera cam, float speed, float timeMax)
			{
				// The smooth time shrinks as the transition ages, so the copy catches the real
				// camera faster; with TransitionSpeed 0.1 and 0.5 s of 1 s elapsed, the ratio is
				// 0.5 and the smooth time is 0.05.
				float speedRatioCurrent = speed * this.speedRatio;
				this.pos = Vector3.SmoothDamp(pos, cam.transform.position, ref posVel, speedRatioCurrent);
				Vector3 newRotEuler = this.rot.eulerAngles;
				// Each Euler axis is damped with SmoothDampAngle so a target crossing 0/360
				// degrees takes the short way round.
				newRotEuler.x = Mathf.SmoothDampAngle(this.rot.eulerAngles.x, cam.transform.eulerAngles.x, ref rotVel.x, speedRatioCurrent);
				newRotEuler.y = Mathf.SmoothDampAngle(this.rot.eulerAngles.y, cam.transform.eulerAngles.y, ref rotVel.y, speedRatioCurrent);
				newRotEuler.z = Mathf.SmoothDampAngle(this.rot.eulerAngles.z, cam.transform.eulerAngles.z, ref rotVel.z, speedRatioCurrent);

				// Single.Equals, unlike ==, reports NaN as equal to NaN, so the previous rotation
				// is kept whenever any damped angle came out NaN.
				if (!newRotEuler.z.Equals(float.NaN) && !newRotEuler.y.Equals(float.NaN) && !newRotEuler.x.Equals(float.NaN))
				{
					this.rot = Quaternion.Euler(newRotEuler);
				}

				// Rebuilding from the forward vector with world up drops any roll accumulated by
				// damping the z angle.
				Vector3 newCamForward = this.rot * Vector3.forward;
				this.rot = Quaternion.LookRotation(newCamForward, Vector3.up);

				this.fov = Mathf.SmoothDamp(this.fov, cam.fieldOfView, ref this.fovVel, MinCameraSensivityValue);
				// True once position (squared distance), rotation (degrees) and FOV are each
				// within 0.1 of the real camera.
				var camNotSmooth = (cam.transform.position - this.pos).sqrMagnitude < epsylon && Quaternion.Angle(cam.transform.rotation, this.rot) < epsylon && Mathf.Abs(this.fov - cam.fieldOfView) < epsylon;
				this.timeout += Time.deltaTime;
				this.speedRatio = 1f - Mathf.Clamp01(this.timeout / timeMax);
				cam.transform.position = this.pos;
				cam.transform.rotation = this.rot;
				cam.fieldOfView = this.fov;
				// Keeps the transition running until the copy has converged and at least timeMax
				// seconds have passed; both must hold to stop.
				return !camNotSmooth || this.timeout < timeMax;
			}

		}

		private bool transition;

		private CameraTransform oldCameraTransform;

		#endregion Transition
		public void SetCameraState(bool state)
		{
			this.UnityCamera.gameObject.SetActive( state );
		}

		public Vector3 WorldToViewportPoint(Vector3 worldPosition)
		{
			return this.UnityCamera.WorldToViewportPoint(worldPosition);
		}
    
		public Vector3 ViewportToScreenPoint(Vector3 viewportPoint)
		{
			return this.UnityCamera.ViewportToScreenPoint(viewportPoint);
		}

		public Vector3 WorldToScreenPoint(Vector3 worldPosition)
		{
			return this.UnityCamera.WorldToScreenPoint(worldPosition);
		}

		// Goes to the low-city camera when one is assigned, otherwise to UnityCamera;
		// SetBackgroundColor follows the same rule.
		public void SetClearFlags(CameraClearFlags clearFlags)
		{
			if(this.UnityLowCityCamera != null)
			{
				this.UnityLowCityCamera.clearFlags = clearFlags;
			}
			else
			{
				this.UnityCamera.clearFlags = clearFlags;
			}
		}

		public void SetBackgroundColor(Color color)
		{
			if(this.UnityLowCityCamera != null)
			{
				this.UnityLowCityCamera.backgroundColor = color;
			}
			else
			{
				this.UnityCamera.backgroundColor = color;
			}
		}

		public void SetTransparencyAffectedMaterials(List<Material> materials)
		{
			if(this.transparencyHandler == null)
				return;

			this.transparencyHandler.SetMaterials(materials);
		}

		// Returns the previous target so a caller can restore it. Transparency materials are
		// cleared first, then the active behaviour is retargeted, and a transition is started from
		// the camera's current transform when requested.
		public Transform SetFollowTarget(Transform targetTransform, bool IsInterpolateCameraPosition = false)
		{
			if(this.transparencyHandler != null)
				this.transparencyHandler.ClearMaterials();

			var result = this.FollowTarget;
			this.FollowTarget = targetTransform;

			if(this.currentBehaviour != null)
			{
				this.currentBehaviour.SetNewTarget(targetTransform);
			}

			if(IsInterpolateCameraPosition)
			{
				this.StartInterpolateCameraTransform();
			}

			return result;
		}

		public void SetFollowTargetBounds(Vector3 center, Vector3 bounds)
		{
			this.currentBehaviour.SetTargetBounds(center, bounds);
		}

		public void SetMode(string modeName, bool IsInterpolateCameraPosition = false)
		{
			SetMode(modeName, "",  IsInterpolateCameraPosition);
		}

		// An empty modeName, or the name of the active behaviour, leaves the behaviour in place
		// and only applies configName. Otherwise the old behaviour is deactivated before the new
		// one is activated with the shared references and current target, and SetConfig is told
		// the behaviour changed. The dictionary indexer throws KeyNotFoundException for an
		// unregistered name.
		public void SetMode(string modeName, string configName, bool IsInterpolateCameraPosition = false)
		{
			var isBehaviourChanged = false;
			if (!modeName.Equals(string.Empty))
			{
				if (this.currentBehaviour == null || (!this.currentBehaviour.GetName().Equals(modeName)))
				{
					if (this.currentBehaviour != null)
					{
						this.currentBehaviour.OnDeactivate();
					}
					this.currentBehaviour = this.initiatedMods[modeName];
					this.currentBehaviour.OnActivate(behaviourReferences, this.FollowTarget);
					isBehaviourChanged = true;
					
					// Rebuilt only on a behaviour change; behaviours that are not IFOVControlled
					// get null, which LateUpdate treats as a multiplier of 1.
					cameraFovController = currentBehaviour as IFOVControlled != null
						? new CameraFovController((currentBehaviour as IFOVControlled).GetCameraFovControllerSettings())
						: null;

					if(IsInterpolateCameraPosition)
					{
						this.StartInterpolateCameraTransform();
					}
				}
			}
			currentBehaviour.SetConfig(configName, isBehaviourChanged);

		}

		public void SetConfig(string configName = "")
		{
			currentBehaviour.SetConfig(configName, false);
		}
		public void ResetMode()
		{
			if(this.defaultBehaviour == null)
			{
				return;
			}

			this.SetMode(this.defaultBehaviour.GetName(), false);
		}

		public Transform GetFollowTarget()
		{
			return this.FollowTarget;
		}

		public ICameraBehaviour GetCurrentMode()
		{
			return this.currentBehaviour;
		}

		// Out-of-range input is clamped, e.g. (1.3, -0.2) becomes (1, 0), the bottom-right corner
		// of the viewport.
		public void SetCrosshairPosition(Vector2 normalizedPosition)
		{
			crosshairPosition.x = Mathf.Clamp01(normalizedPosition.x);
			crosshairPosition.y = Mathf.Clamp01(normalizedPosition.y);
			crosshairPosition.z = UnityCamera.nearClipPlane;
		}

		public Ray GetShootRay()
		{
			return UnityCamera.ViewportPointToRay(crosshairPosition);
		}

		/// <summary>
		/// Camera position
		/// </summary>
		/// <returns></returns>
		public Vector3 GetGameCameraPosition()
		{
			if(null != this.UnityCamera)
			{
				return this.UnityCamera.transform.position;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Camera directon
		/// </summary>
		/// <returns></returns>
		public Vector3 GetGameCameraForward()
		{
			if(this.UnityCamera != null)
			{
				return this.UnityCamera.transform.forward;
			}

			return Vector3.zero;
		}

		public Quaternion GetGameCameraRotation()
		{
			if(this.UnityCamera != null)
			{
				return this.UnityCamera.transform.rotation;
			}

			return Quaternion.identity;
		}

		// Half extents of the near clip plane in world units, measured from its center to the
		// middles of its right and top edges.
		public void GetNearClipPlaneSize(out float halfWidth, out float halfHeight)
		{
			var center = this.UnityCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, this.UnityCamera.nearClipPlane));
			var rightMiddle = this.UnityCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, this.UnityCamera.nearClipPlane));
			var topMiddle = this.UnityCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, this.UnityCamera.nearClipPlane));
			
			halfWidth = (rightMiddle - center).magnitude;
			halfHeight = (topMiddle - center).magnitude;
		}

		public void StartCameraEffect(CameraEffect effectType)
		{
			this.effectHandler.StartCameraEffect(effectType);
		}

		public void StopCameraEffect()
		{
			this.effectHandler.StopCameraEffect();
		}

		#endregion

		#region Unity engine lifecycle


		public void OnQualityChangeHandler(QualityManager.QualityChangeEventParametrs ev)
		{
			this.SetCamerasClipDistance();
		}

		// References are built before InitiateBehaviours because activation receives them, and the
		// camera must be found before clip planes, crosshair, posture and dummy are set up. If no
		// camera exists, it logs an error and returns before the quality listener, transition
		// state and default mode are set.
		public void PostResolved()
		{
			this.UpdateCameraSensitivity();
			this.UpdateUseAutoAim();
			behaviourReferences = new CameraBehaviourReferences(this, cameraDummy, waterManager);
			InitiateBehaviours();
			aimAssistController = new AimAssistController(this, npcManager, pedestrianManager, UnityCamera);


			this.inputManager.SubscribeToInputEvent(InputType.Horizontal, this.UpdateXInput);
			this.inputManager.SubscribeToInputEvent(InputType.Vertical, this.UpdateYInput);

			this.canvasManager.AddListener<PauseDeactivateEvent>(PauseDeactivateEventHandler);

			// Trying to get MainCamera
			if(this.UnityCamera == null)
			{
				this.UnityCamera = UnityEngine.Camera.main;
			}

			// If MainCamera is not found then search it manually
			if(this.UnityCamera == null)
			{
				this.UnityCamera = FindObjectOfType<UnityEngine.Camera>();

				// If we cannot find Camera then call a collective fault
				if(this.UnityCamera == null)
				{
					Debug.LogErrorFormat("CameraManager can't find any Camera");

					return;
				}
			}

			this.SetCamerasClipDistance();


			this.qualityManager.AddListener<QualityManager.QualityChangeEvent>(this.OnQualityChangeHandler);

			// Gives the transition state a real starting transform before any transition is
			// requested.
			oldCameraTransform = new CameraTransform(UnityCamera);
			
			this.crosshairPosition = new Vector3(0.5f, 0.5f, this.UnityCamera.nearClipPlane);
			this.currentPosture = new CameraPosture(this.UnityCamera.transform.position, this.UnityCamera.transform.rotation);


			// Same half-extent calculation as GetNearClipPlaneSize; the dummy is sized to the near
			// plane and offset by its distance.
			Vector3 center = this.UnityCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, this.UnityCamera.nearClipPlane));
			Vector3 rightMiddle = this.UnityCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, this.UnityCamera.nearClipPlane));
			Vector3 topMiddle = this.UnityCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, this.UnityCamera.nearClipPlane));

			float halfWidth = (rightMiddle - center).magnitude;
			float halfHeight = (topMiddle - center).magnitude;
			this.cameraDummy.ChangeSize(halfWidth, halfHeight);
			this.cameraDummy.ChangeNearPlaneOffset(this.UnityCamera.nearClipPlane);

			this.cameraDummy.SetPosture(this.currentPosture);

			// The first registered behaviour is activated only after the camera and posture exist;
			// transparency is initialised only when such a behaviour was found.
			if(this.defaultBehaviour != null)
			{
				SetMode(this.defaultBehaviour.GetName(), false);
				if(transparencyHandler != null)
					transparencyHandler.Init(this.transparancyProcessInfo);
			}
		}

		/// <summary>
		/// Set camera sensitivity value clamped between 0.05 and 1
		/// </summary>
		/// <param name="value"></param>
		public void SetCameraSensitivity(float value)
		{
			// E.g. 1.5 is stored as 1 and 0 as 0.05. The stored input vector keeps its old scaling
			// until the next input event arrives.
			cameraSensivityMultiplier = Mathf.Clamp(value, MinCameraSensivityValue, MaxCameraSensivityValue);
			this.preferenceManager.SaveValue(UserPreference.CameraSensitivity, cameraSensivityMultiplier);
		}

		public float GetCameraSensitivity()
		{
			return cameraSensivityMultiplier;
		}

		public CameraRayResult GetCameraFocus()
		{
			return lastFocus;
		}

		// Casts immediately from a screen point, unlike GetCameraFocus, which returns the result
		// cached in the last FixedUpdate.
		public CameraRayResult CastCameraRayByScreenPoint(Vector3 screenPoint)
		{
			var ray = UnityCamera.ScreenPointToRay(screenPoint);
			return GetRayFocus(ray);
		}

		public float GetSpeedMultipler()
		{
			return this.currentBehaviour.GetSpeedMultipler();
		}

		public void ClickedOnScreen(Vector3 screenPoint)
		{
			if (currentBehaviour.IsNeedAimAssist() && useAimAssist)
			{
				aimAssistController.ClickedOnScreen(screenPoint);   
			}
		}

		private void CamerFocusFixedUpdate()
		{
			lastFocus = GetRayFocus(GetShootRay());
		}

		// HittedId stays -1 when nothing is hit within MaxFocusDistance or when the hit collider's
		// root object has no IWithID component; Time stamps when the result was made.
		private CameraRayResult GetRayFocus(Ray ray)
		{
			var result = new CameraRayResult
			{
				Time = Time.timeSinceLevelLoad,
				HittedId = -1
			};

			if (Physics.Raycast(ray, out var hit, MaxFocusDistance, focusLayerMask))
			{
				result.GotObject = true;
				result.ObjectCollider = hit.collider;
				result.RaycastHit = hit;
				IWithID withID = hit.collider.transform.root.GetComponent<IWithID>();
				if(withID != null)
				{
					result.HittedId = withID.ID;
				}
			}

			return result;
		}
		#endregion

		#region UnityEngine lifecycle methods

		// Re-reads preferences when the pause screen closes, so changes made there take effect.
		private void PauseDeactivateEventHandler(PauseEventParametrs obj)
		{
			UpdateCameraSensitivity();
			UpdateUseAutoAim();
		}
		// The main far plane comes from quality settings. The low-city near plane sits
		// LowCityCameraNearClipDifference before it but never nearer than the main near plane,
		// e.g. a far plane of 10 with near 0.3 gives a low-city near of 0.3, not -10.
		private void SetCamerasClipDistance()
		{
			if (UnityCamera != null)
			{
				this.UnityCamera.farClipPlane = this.qualityManager.GetMaxFarClipPlane();
				if (UnityLowCityCamera != null)
				{
					float nearClip = UnityCamera.farClipPlane - LowCityCameraNearClipDifference;
					nearClip = Mathf.Max(UnityCamera.nearClipPlane, nearClip);
					
					UnityLowCityCamera.farClipPlane = LowCityCameraFarClip;
					UnityLowCityCamera.nearClipPlane = nearClip;
				}
			}
		}

		private void FixedUpdate()
		{
			this.mapManager.SetMapRotation(this.UnityCamera == null
											   ? 0f
											   : this.UnityCamera.transform.eulerAngles.y);

			CalculateCameraTargetSpeed();
			CamerFocusFixedUpdate();
			
			if (currentBehaviour.IsNeedAimAssist() && useAimAssist)
			{
				aimAssistController.ProcessFixedupdate();
			}
		}

		// Order per frame: apply aim-assist correction, get the behaviour's posture, combine
		// effect FOV with the speed-based multiplier, write the transform and update transparency
		// from camera-to-target distance. Any transition runs last, so it damps from this frame's
		// result.
		private void LateUpdate()
		{
			if(this.currentBehaviour == null)
			{
				Debug.LogWarningFormat("CameraBehaviour was not set!");
				return;
			}

			if(this.UnityCamera.gameObject.activeInHierarchy == false)
				return;

			var autoCorrectedInput = false;
			var correctedInput = input;
			if (currentBehaviour.IsNeedAimAssist() && useAimAssist)
				correctedInput = aimAssistController.GetCorrectedInput(correctedInput, out autoCorrectedInput);
				
			
			currentPosture = this.currentBehaviour.ProceedCameraPosture(this.FollowTarget, this.currentPosture, correctedInput, autoCorrectedInput);

			var addRot = Quaternion.identity;
			var effectFOV = 60f;
			this.effectHandler.GetCameraParameters(out addRot, out effectFOV);
			// E.g. an effect FOV of 58 during a hit, with a controller returning 1.1, gives 63.8;
			// without a controller the effect FOV is used unchanged.
			float currentFOV = effectFOV * (cameraFovController?.GetFOV(cameraTargetSpeed) ?? 1);
			SetCamerasFieldOfView(currentFOV);

			this.UnityCamera.transform.position = currentPosture.position;
			// Effect rotation is multiplied on the right, so it is applied in the camera's local
			// axes.
			this.UnityCamera.transform.rotation = currentPosture.rotation * addRot;

			if(this.transparencyHandler != null)
			{
				transparencyHandler.Process(Vector3.Distance(this.UnityCamera.transform.position, this.FollowTarget.position));
			}
			

			this.InterpolateCameraTransform();
		}

		private void InterpolateCameraTransform()
		{
			if(!this.transition)
				return;

			transition = oldCameraTransform.Interpolate(this.UnityCamera, TransitionSpeed, TransitionTimeMax);
		}

		private void StartInterpolateCameraTransform()
		{
			this.oldCameraTransform = new CameraTransform(this.UnityCamera);
			this.transition = true;
		}

		private void SetCamerasFieldOfView(float fov)
		{
			if(this.UnityCamera != null)
			{
				this.UnityCamera.fieldOfView = fov;
			}

			if(this.UnityLowCityCamera != null)
			{
				this.UnityLowCityCamera.fieldOfView = fov;
			}
		}

		#region Private methods

		private void InitiateBehaviours()
		{
			// Includes inactive children; the first one in the returned order becomes the default.
			this.cachedBehaviours = this.gameObject.GetComponentsInChildren<ICameraBehaviour>(true);

			for(int i = 0; i < this.cachedBehaviours.Length; i++)
			{
				ICameraBehaviour behaviour = this.cachedBehaviours[i];

				this.initiatedMods.Add(behaviour.GetName(), behaviour);

				// Setting first as default if default behaviour not setted
				if(this.defaultBehaviour == null)
				{
					this.defaultBehaviour = behaviour;
				}
			}
		}

		// Sensitivity is applied when input arrives, e.g. 0.8 at sensitivity 0.5 stores 0.4.
		private void UpdateYInput(float value)
		{
			this.input.y = value * this.cameraSensivityMultiplier;
		}

		private void UpdateXInput(float value)
		{
			this.input.x = value * this.cameraSensivityMultiplier;
		}

		private void UpdateCameraSensitivity()
		{
			this.cameraSensivityMultiplier = this.preferenceManager
				.LoadValue(UserPreference.CameraSensitivity, DefaultCameraSensitivityValue);
		}
		private void UpdateUseAutoAim()
		{
			useAimAssist = this.preferenceManager
				.LoadValue(UserPreference.UseAimAssist, true);
		}

		private void CalculateCameraTargetSpeed()
		{
			if(this.FollowTarget == null)
				return;

			var newPos = this.FollowTarget.position;
			// Called from FixedUpdate, where Time.deltaTime equals Time.fixedDeltaTime, so the
			// factors cancel and the result is the distance moved per step; moving 0.2 units gives
			// 0.2.
			this.cameraTargetSpeed = Mathf.Abs((newPos - this.cameraTargetLastPos).magnitude) / Time.deltaTime * Time.fixedDeltaTime;
			this.cameraTargetLastPos = newPos;
		}

		#endregion Private methods

		#endregion

	}
}
