/*
 * Base for all effect parameters. Type selects the effect asset in VFXManager, and Identificator
 * selects the instance within it. Defaults are type "None" and identifier 0, and the one-argument
 * Set changes only the type.
 */
using System;

namespace Brarorix.Top.Global.VFX {
    public abstract class VFXParameters {
        protected string EffectType;
        protected int InstanceIdentificator;

        public string Type => EffectType;

        public int Identificator => InstanceIdentificator;

        public VFXParameters() {
            EffectType = "None";
            InstanceIdentificator = 0;
        }

        public VFXParameters(string type) {
            EffectType = type;
            InstanceIdentificator = 0;
        }

        public VFXParameters(string type, int identificator) {
            EffectType = type;
            InstanceIdentificator = identificator;
        }

        public void Set(string type) {
            EffectType = type;
        }

        public void Set(string type, int identificator) {
            EffectType = type;
            InstanceIdentificator = identificator;
        }
    }
}
