using System;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// Marks a field of a bean that the context fills with a bean of the field's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a component whose scene root object is registered as a singleton when the context scans
    /// its scene.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the bean types whose PostResolved must run before this bean's. With no types the bean
    /// waits for nothing. A class's own attribute replaces the one of its base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PostResolveDependencyAttribute : Attribute
    {
        public Type[] Dependencies { get; private set; }

        public PostResolveDependencyAttribute(params Type[] dependencies)
        {
            Dependencies = dependencies;
        }
    }
}
