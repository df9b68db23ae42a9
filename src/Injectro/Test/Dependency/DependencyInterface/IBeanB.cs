/*
 * Two empty IBean interfaces, serving only as distinct bean types.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Dependency.DependencyInterface
{
    public interface IBeanB : IBean
    {
    }

    public interface IBeanC : IBean
    {
    }
}
