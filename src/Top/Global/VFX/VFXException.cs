/*
 * Base exception for the effect system, whose three constructors pass straight through to
 * Exception.
 */
using System;

namespace Brarorix.Top.Global.VFX {
    public class VFXException : Exception {
        public VFXException() {
        }

        public VFXException(string message) : base(message) {
        }

        public VFXException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
