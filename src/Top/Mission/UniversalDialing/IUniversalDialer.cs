using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.UniversalDialing
{
    /// <summary>
    ///   <para>Provides access to IDialableManager inheritors</para>
    /// </summary>
    public interface IUniversalDialer : IBean
    {
        /// <summary>
        /// Returns the manager of type T that reports owning checkId.
        /// </summary>
        T Dial<T>(int checkId) where T : IDialableManager;
    }
}
