/*
 * Thrown when an effect or controller receives parameters of the wrong class. The message names
 * the rejecting type.
 */
using System;

namespace Brarorix.Top.Global.VFX {
    public class WrongVFXParametersException : VFXException {
        public WrongVFXParametersException(Type type) : base(string.Format("Wrong parameters for VFX: {0}", type)) {
        }
    }
}
