/*
 * One bean type carrying IPostResolved and one plain IBean type, both empty.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.InitGlobalContext
{
    public interface IInitableGlobalBean : IPostResolved
    {
    }

    public interface IInitiatorLocalBean : IBean
    {
    }
}
