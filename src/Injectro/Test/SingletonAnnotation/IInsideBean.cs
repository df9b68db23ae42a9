/*
 * Three empty IBean interfaces, each only a distinct type for lookup.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    public interface IInsideBean : IBean
    {
    }

    public interface IOnSceneBean : IBean
    {
    }

    public interface IOnSceneBean2 : IBean
    {
    }
}
