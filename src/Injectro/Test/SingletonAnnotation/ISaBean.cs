/*
 * Test bean whose GetBean hands back an IInsideBean.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    public interface ISaBean : IBean
    {
        IInsideBean GetBean();
    }
}
