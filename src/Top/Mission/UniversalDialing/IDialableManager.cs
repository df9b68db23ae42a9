using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.UniversalDialing
{
    /// <summary>
    /// A manager that the universal dialer can reach by the runtime ID of an object it owns.
    /// </summary>
    public interface IDialableManager : IBean, ICheckID
    {
    }
}
