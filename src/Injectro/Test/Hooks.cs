/*
 * Four test bean interfaces, each exposing a single DoWork that returns a string; IGlobalBean and
 * IGlobalBean2 have identical shapes.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public interface IGlobalBean : IBean
    {
        string DoWork();
    }
    public interface IGlobalBean2 : IBean
    {
        string DoWork();
    }
    
    public interface IHierarchyBean : IBean
    {
        string DoWork();
    }
    
    public interface ISlaveBean : IBean
    {
        string DoWork();
    }
}
