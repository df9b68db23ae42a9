/*
 * Six test bean interfaces, each with one string-returning method: four named DoWork, plus DoWork2
 * on ITestBean and DoWorkForTwo on ITestBeanTwo.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public interface IPrototypeBean3 : IBean
    {
        string DoWork();
    }

    public interface ITestBean : IBean
    {
        string DoWork2();
    }

    public interface ITestBeanTwo : IBean
    {
        string DoWorkForTwo();
    }

    public interface ISingletonBean : IBean
    {
        string DoWork();
    }

    public interface IGlobalPrototypeBean : IBean
    {
        string DoWork();
    }

    public interface IProtoOne : IBean
    {
        string DoWork();
    }
}
