/*
 * Joins the IPostResolved and IPreReturned types in one interface; IHooksProto extends it
 * unchanged.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.Hooks
{
    public interface IHooksBean : IPostResolved, IPreReturned
    {
    }

    public interface IHooksProto : IHooksBean
    {
    }
}
