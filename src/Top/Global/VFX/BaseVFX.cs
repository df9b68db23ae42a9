/*
 * Base asset for one effect type. It pools renderer controller prefabs and tracks live instances
 * in a dictionary keyed by effect type plus an identifier. Init must run before any emit or play,
 * since it stores the pool manager and warms the pool. Emit and play fetch or create an instance,
 * forward to its controller and stamp the start time, and UpdateEffect stops instances whose
 * lifetime has run out. The protected InstanceInfo field carries the result of the latest lookup,
 * which subclasses read right after GetInstanceInfo.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public abstract class BaseVFX : ScriptableObject {
        [SerializeField, SelectiveString("VisualEffect")]
        private string effectType = "None";
        [SerializeField]
        private bool singleton;
        [SerializeField]
        private bool oneshot;
        [SerializeField]
        private bool instantiate;
        [Header("Pool Init Info")]
        [SerializeField]
        private int initPoolCount = 5;
        [SerializeField]
        private BaseVFXRendererController rendererControllerPrefab;
        /// <summary>
        /// Seconds after the last emit or play before UpdateEffect stops an instance. Zero or below
        /// turns this off, and NeedUpdate then keeps the asset out of the manager's update list.
        /// </summary>
        [SerializeField]
        private float lifeTime = -1f;

        /// <summary>
        /// Shared scratch slot that every lookup, create, stop and remove overwrites, so it is only
        /// meaningful right after GetInstanceInfo.
        /// </summary>
        protected VFXInstanceInfo InstanceInfo;
        private IPoolManager poolManager;

        private readonly Dictionary<string, VFXInstanceInfo> existingInstances = new Dictionary<string, VFXInstanceInfo>();
        /// <summary>
        /// Reused buffer that lets UpdateEffect collect expired instances first and stop them after
        /// enumeration, since stopping can remove dictionary entries.
        /// </summary>
        private readonly List<VFXInstanceInfo> stopList = new List<VFXInstanceInfo>();

        public string Type => effectType;

        public virtual bool NeedUpdate => lifeTime > 0f;

        public void Init(IPoolManager incPoolManager) {
            poolManager = incPoolManager;
            poolManager.InitPoolingPrefab(rendererControllerPrefab.gameObject, initPoolCount);
            // Drops any instances recorded before this Init.
            existingInstances.Clear();
        }

        public void DeInit() {
            poolManager = null;
            existingInstances.Clear();
        }

        public virtual void EmitEffect(VFXParameters incParameters) {
            GetInstanceInfo(incParameters);
            InstanceInfo.RendererController.Emit(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        public virtual void PlayEffect(VFXParameters incParameters) {
            GetInstanceInfo(incParameters);
            InstanceInfo.RendererController.Play(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        public virtual void StopEffect(VFXParameters incParameters) {
            string instanceKey = CreateInstanceKey(incParameters.Identificator);
            StopEffect(instanceKey);
        }

        private void StopEffect(string instanceKey) {
            // A missing key leaves InstanceInfo null, which ends the stop without touching the
            // pool.
            existingInstances.TryGetValue(instanceKey, out InstanceInfo);

            if (InstanceInfo == null) return;

            InstanceInfo.RendererController.Stop();

            // Oneshot and instantiating effects go back to the pool on stop; others stay registered
            // and are reused on the next play.
            if (oneshot || instantiate) {
                RemoveVFXInstance(instanceKey);
            }
        }

        public virtual void UpdateEffect() {
            foreach (VFXInstanceInfo instanceInfo in existingInstances.Values) {
                // Example: with lifeTime 2 and StartTime 10, the instance is stopped on the first
                // update where Time.time is at least 12.
                if (instanceInfo.StartTime + lifeTime <= Time.time) {
                    stopList.Add(instanceInfo);
                }
            }

            if (stopList.Count == 0)
                return;

            for (int i = 0; i < stopList.Count; i++) {
                StopEffect(stopList[i].InstanceKey);
            }

            stopList.Clear();
        }

        protected string CreateInstanceKey(int instanceID) {
            // Example: type "Fire" with ID 42 gives "Fire42", or just "Fire" when singleton is
            // set.
            if(singleton) {
                return effectType;
            }
            return effectType + instanceID.ToString();
        }

        protected void GetInstanceInfo(VFXParameters incParameters) {
            // With instantiate, the lookup is skipped and a new instance is always created.
            if (instantiate || (!existingInstances.TryGetValue(CreateInstanceKey(incParameters.Identificator), out InstanceInfo)))
                InstanceInfo = CreateVFXInstance(incParameters);
        }

        protected virtual VFXInstanceInfo CreateVFXInstance(VFXParameters incParameters) {
            GameObject vfxInstance = poolManager.GetFromPool(rendererControllerPrefab.gameObject);
            // Instantiated effects use the pooled object's own ID so that each copy gets a
            // distinct key. Otherwise the caller's identifier is used, which GetInstanceInfo has
            // already found absent.
            string instanceKey = CreateInstanceKey(instantiate ? vfxInstance.GetInstanceID() : incParameters.Identificator);
            VFXInstanceInfo ret = new VFXInstanceInfo(instanceKey, vfxInstance.GetComponent<BaseVFXRendererController>());
            existingInstances.Add(instanceKey, ret);
            return ret;
        }

        protected void RemoveVFXInstance(string instanceKey) {
            existingInstances.TryGetValue(instanceKey, out InstanceInfo);

            if (InstanceInfo == null) return;

            poolManager.ReturnToPool(InstanceInfo.RendererController.gameObject);

            // Removes by the key stored on the record, which matches the key used for the lookup.
            existingInstances.Remove(InstanceInfo.InstanceKey);
        }
    }

    /// <summary>
    /// Record of one live instance: its dictionary key, the controller on its pooled object, and
    /// the Time.time of its last emit or play, which is -1 until then.
    /// </summary>
    public class VFXInstanceInfo {
        public string InstanceKey;
        public BaseVFXRendererController RendererController;
        public float StartTime = -1f;

        public VFXInstanceInfo(string key, BaseVFXRendererController rendererController) {
            InstanceKey = key;
            RendererController = rendererController;
        }
    }
}
