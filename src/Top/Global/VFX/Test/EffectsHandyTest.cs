/*
 * Manual test harness for the effect system. Awake registers NSubstitute fakes for the pool and UI
 * camera managers. Start builds one tracer and one parented parameter object per muzzle, plus one
 * for the UI effect. In Update, keys fire tracers and muzzle effects, play or stop the muzzle
 * effect, and play or stop the UI effect, all behind one shared cooldown. The VFXManager is
 * fetched from the scene context on first use.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.UICamera;
using Brarorix.Top.Mission.Camera;
using NSubstitute;
using System.Linq;
using UnityEngine;

namespace Brarorix.Top.Global.VFX.Test {
    public class EffectsHandyTest : MonoBehaviour {

        [SelectiveString("VisualEffect")]
        public string TracerType;
        [SelectiveString("VisualEffect")]
        public string FireType;
        [SelectiveString("VisualEffect")]
        public string UIEffectType;

        public Transform Muzzle1;
        public Transform Muzzle2;

        [Space(10)]
        public RectTransform TargetRect;

        public float Cooldown = 0.5f;
        /// <summary>
        /// The Time.time from which the next key press is accepted. Starting at -1 lets the first
        /// press through at once.
        /// </summary>
        private float readyTime = -1f;

        private VFXManager effectsManager;
        private ShotTracerVFXParameters tracerParams1;
        private ShotTracerVFXParameters tracerParams2;
        private ParentedVFXParameters parentedVFXParams1;
        private ParentedVFXParameters parentedVFXParams2;
        private BaseUIVFXParameters uiParams;

        private GameObject retObject;

        private void Awake() {
            // Fakes are registered here, before Start asks the scene context for the UI camera
            // manager.
            MockPoolManager();
            MockCameraManager();
        }

        private void Start() {
            tracerParams1 = new ShotTracerVFXParameters(TracerType);
            tracerParams2 = new ShotTracerVFXParameters(TracerType);
            // Each muzzle's instance ID becomes the identifier, so the two muzzles get separate
            // effect instances.
            parentedVFXParams1 = new ParentedVFXParameters(FireType, Muzzle1);
            parentedVFXParams2 = new ParentedVFXParameters(FireType, Muzzle2);
            // Vector3.one/2 is the viewport centre, and its z is replaced by half the far clip
            // plane.
            uiParams = new BaseUIVFXParameters(UIEffectType, TargetRect, Vector3.one/2, SceneContext.Instance.GetBean<IUICameraManager>());
        }

        // Update is called once per frame
        void Update() {
            // All five checks share readyTime. With a positive Cooldown, the first one that fires
            // blocks the rest for that frame, so Space wins when several keys are held.
            if (Input.GetKey(KeyCode.Space) && Time.time >= readyTime) {
                MakeAShot();
                readyTime = Time.time + Cooldown;
            }

            if (Input.GetKey(KeyCode.UpArrow) && Time.time >= readyTime) {
                PlayFire();
                readyTime = Time.time + Cooldown;
            }

            if (Input.GetKey(KeyCode.DownArrow) && Time.time >= readyTime) {
                StopFire();
                readyTime = Time.time + Cooldown;
            }

            if (Input.GetKey(KeyCode.Alpha1) && Time.time >= readyTime) {
                PlayUIEffect();
                readyTime = Time.time + Cooldown;
            }

            if (Input.GetKey(KeyCode.Alpha2) && Time.time >= readyTime) {
                StopUIEffect();
                readyTime = Time.time + Cooldown;
            }
        }

        public void MakeAShot() {
            if (effectsManager == null) {
                effectsManager = SceneContext.Instance.GetBean<VFXManager>();
            }

            ShootFromMuzzle(tracerParams1, Muzzle1);
            ShootFromMuzzle(tracerParams2, Muzzle2);
            
            // On first use this creates an instance attached to each muzzle, and later emits reuse
            // it.
            effectsManager.EmitEffect(parentedVFXParams1);
            effectsManager.EmitEffect(parentedVFXParams2);
        }

        public void PlayFire() {
            if (effectsManager == null) {
                effectsManager = SceneContext.Instance.GetBean<VFXManager>();
            }

            effectsManager.PlayEffect(parentedVFXParams1);
            effectsManager.PlayEffect(parentedVFXParams2);
        }

        public void StopFire() {
            if (effectsManager == null) {
                effectsManager = SceneContext.Instance.GetBean<VFXManager>();
            }

            effectsManager.StopEffect(parentedVFXParams1);
            effectsManager.StopEffect(parentedVFXParams2);
        }

        public void PlayUIEffect() {
            if (effectsManager == null) {
                effectsManager = SceneContext.Instance.GetBean<VFXManager>();
            }

            // A random viewport point, whose random z the setter discards.
            uiParams.ViewPosition = new Vector3(Random.value, Random.value, Random.value);
            effectsManager.PlayEffect(uiParams);
        }

        public void StopUIEffect() {
            if (effectsManager == null) {
                effectsManager = SceneContext.Instance.GetBean<VFXManager>();
            }

            effectsManager.StopEffect(uiParams);
        }

        /// <summary>
        /// Reuses the given parameter object, refreshing its pose from the muzzle and picking a
        /// random length. With int arguments, Random.Range gives 10 to 149.
        /// </summary>
        private void ShootFromMuzzle(ShotTracerVFXParameters tracerParams, Transform muzzle) {
            tracerParams.position = muzzle.position;
            tracerParams.direction = muzzle.forward;
            tracerParams.length = Random.Range(10, 150);
            effectsManager.EmitEffect(tracerParams);
        }

        private void MockPoolManager() {
            IPoolManager mockpool = Substitute.For<IPoolManager>();
            // The fake pool instantiates a new copy on every request, so nothing is actually
            // pooled.
            mockpool.GetFromPool(Arg.Any<GameObject>()).Returns(args => Instantiate(args[0] as GameObject));
            // Returning an object to this fake destroys it.
            mockpool.ReturnToPool(Arg.Any<GameObject>()).Returns(args => {
                Destroy(args[0] as GameObject);
                return true;
            });
            Mocks.Add<IPoolManager>(mockpool);
        }

        private void MockCameraManager() {
            IUICameraManager mockCameraManager = Substitute.For<IUICameraManager>();

            mockCameraManager.GetFarClipPlane().Returns(100f);
            // Conversion is delegated to Camera.main. With the far plane fixed at 100, UI effects
            // sit at depth 50.
            mockCameraManager.ViewportToWorldPoint(Arg.Any<Vector3>()).Returns(info => Camera.main.ViewportToWorldPoint((Vector3)info[0]));
            Mocks.Add<IUICameraManager>(mockCameraManager);
        }
    }
}
