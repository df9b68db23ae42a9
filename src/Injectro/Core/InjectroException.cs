using System;

namespace Brarorix.Injectro.Core
{
    public class InjectroException : Exception
    {
        public InjectroException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when no context level, nor the mocks of a test context, holds a bean of the asked type.
    /// </summary>
    public class NoSuchBeanException : InjectroException
    {
        public NoSuchBeanException(string message) : base(message)
        {
        }
    }
}
