/*
 * Two empty subclasses of CollectionInjectBean that form the second and third links of the
 * growing-collection test chain.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test
{
    public class CollectionInjectProto : CollectionInjectBean
    {

    }

    public class CollectionInjectSlave : CollectionInjectBean
    {

    }
}
