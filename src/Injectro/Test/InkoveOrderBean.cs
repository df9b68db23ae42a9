/*
 * Two empty subclasses of InkoveOrderBeanBase; the second carries its own PostResolveDependency
 * with no types, while the base lists ITestBeanTwo.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test
{
    public class InkoveOrderBean : InkoveOrderBeanBase
    {
 
    }

    [PostResolveDependency()]
    public class InkoveOrderBean2 : InkoveOrderBeanBase
    {
        
    }
}
