/*
 * Empty IBean interface, a bean type with no members of its own.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test
{
    public interface ICollectionInject : IBean
    {
    }
}
