/*
 * Marker attribute with no members and an empty constructor; applying it adds only the attribute
 * itself to a method's metadata.
 */
using System;

namespace Brarorix.Injectro.Test.Hack
{
    public class UnityTestAttribute : Attribute
    {
        public UnityTestAttribute()
            : base()
        {
        }
    }
}
