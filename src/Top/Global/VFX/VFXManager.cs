/*
 * Scene-wide entry point that maps effect type strings to the configured effect assets and
 * forwards emit, play and stop calls to them. PostResolved initializes each asset with the
 * injected pool manager and builds the lookup map and update list. It must run before any effect
 * call, since it creates that map. Each frame, only assets with a positive lifetime are updated.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [Singleton]
    public class VFXManager : MonoBehaviour, IPostResolved, IVFXManager {
        [SerializeField]
        private BaseVFX[] effects;

        private Dictionary<string, int> indexMap;
        private List<BaseVFX> updatables;

        [Inject]
        private IPoolManager poolManager;

        /// <summary>
        /// Scratch out-parameter shared by the three lookups.
        /// </summary>
        private int effectIndex = -1;

        public void PostResolved() {
            indexMap = new Dictionary<string, int>();
            updatables = new List<BaseVFX>();

            for (int i = 0; i < effects.Length; ++i) {
                effects[i].Init(poolManager);
                // When types repeat, the first asset in the array wins. Later ones are still
                // initialized but cannot be reached by type.
                if (!indexMap.ContainsKey(effects[i].Type)) {
                    indexMap.Add(effects[i].Type, i);
                }

                if (effects[i].NeedUpdate) {
                    updatables.Add(effects[i]);
                }
            }
        }

        public void EmitEffect(VFXParameters incParameters) {
            if (indexMap.TryGetValue(incParameters.Type, out effectIndex)) {
                effects[effectIndex].EmitEffect(incParameters);
                return;
            }

            // An unknown type only logs a warning, so a mistyped effect name does nothing beyond
            // the log.
            Debug.LogWarningFormat("Effect of type \"{0}\" wasn't found", incParameters.Type);
        }

        public void PlayEffect(VFXParameters incParameters) {
            if (indexMap.TryGetValue(incParameters.Type, out effectIndex)) {
                effects[effectIndex].PlayEffect(incParameters);
                return;
            }

            Debug.LogWarningFormat("Effect of type \"{0}\" wasn't found", incParameters.Type);
        }

        public void StopEffect(VFXParameters incParameters) {
            if (indexMap.TryGetValue(incParameters.Type, out effectIndex)) {
                effects[effectIndex].StopEffect(incParameters);
                return;
            }

            Debug.LogWarningFormat("Effect of type \"{0}\" wasn't found", incParameters.Type);
        }

        private void Update() {
            for (int i = 0; i < updatables.Count; i++) {
                updatables[i].UpdateEffect();
            }
        }
    }
}
