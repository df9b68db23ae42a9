/*
 * Declares the dependency-injection context and the hook interfaces that beans may implement.
 * Beans are fetched through a context bean or an owning GameObject, created as prototypes from a
 * type or a prefab (optionally with a PoolConfig), and handed back through ReturnBean.
 * Before-return events and loss listeners are registered against beans.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// MakeBeanKnowALoss accepts only implementers of this callback, which receives a GameObject
    /// and a bean.
    /// </summary>
    public interface IKnowALoss : IBean
    {
        void KnowALoss(GameObject lossGameObject, IBean lossBean);   
    }
    
    public interface IPostResolved : IBean
    {
        void PostResolved();
    }

    public interface IPreReturned : IBean
    {
        void PreReturned();
    }

    public interface InjectroContext : IBean
    {
        /// <summary>
        /// The constraint requires T to be both IBean and IKnowALoss.
        /// </summary>
        void MakeBeanKnowALoss<T>(T bean, IBean lossingBean) where T : IBean, IKnowALoss;
        /// <summary>
        /// GameObject-keyed overload; the bean argument defaults to null.
        /// </summary>
        void MakeBeanKnowALoss<T>(T bean, GameObject lossingObject, IBean lossingBean = null) where T : IBean, IKnowALoss;
        
        T FarBean<T>(IBean closestMasterBean = null) where T : IBean;
        ICollection<T> FarBeans<T>(IBean closestMasterBean = null) where T : IBean;
        
        /// <summary>
        /// Each lookup has a context-bean form and a GameObject form whose argument defaults to
        /// null.
        /// </summary>
        T GetBean<T>(IBean contextBean) where T : IBean;
        T GetBean<T>(GameObject ownBeanGameObject = null) where T : IBean;
        
        ICollection<T> GetBeans<T>(IBean contextBean) where T : IBean;
        ICollection<T> GetBeans<T>(GameObject ownBeanGameObject = null) where T : IBean;
        
        GameObject GetOwnGameObject(IBean contextBean);
        
        /// <summary>
        /// The overloads differ in the master (a bean or a GameObject), in whether a position and
        /// rotation are given, and in the source (T or a prefab). Parent defaults to null except in
        /// the two prefab overloads where a bean master follows it.
        /// </summary>
        T CreatePrototype<T>(IBean masterBean, Transform parent = null) where T : IBean;
        T CreatePrototype<T>(Vector3 position, Quaternion rotation, IBean masterBean, Transform parent = null) where T : IBean;
        T CreatePrototype<T>(Transform parent = null, GameObject masterGameObject = null) where T : IBean;
        T CreatePrototypeFromPrefab<T>(GameObject prefab, Transform parent = null, GameObject masterGameObject = null) where T : IBean;
        T CreatePrototypeFromPrefab<T>(GameObject prefab, Transform parent, IBean masterBean) where T : IBean;
        T CreatePrototypeFromPrefab<T>(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null, GameObject masterGameObject = null) where T : IBean;
        T CreatePrototypeFromPrefab<T>(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, IBean masterBean = null) where T : IBean;

        /// <summary>
        /// The only overload that takes a PoolConfig, of the type InitPoolingPrefab returns;
        /// initialCount there defaults to 2.
        /// </summary>
        T CreatePrototype<T>(Vector3 position, Quaternion rotation, Transform parent = null, GameObject masterGameObject = null, BaseInjectroContext.PoolConfig poolConfig = null) where T : IBean;
        BaseInjectroContext.PoolConfig InitPoolingPrefab(GameObject prefab, int initialCount = 2);

        bool AddBeforeReturnEvent(IBean bean, ContextEventProcessor.ContextEvent contextEvent);
        bool AddBeforeReturnEvent(GameObject ownGameObject, ContextEventProcessor.ContextEvent contextEvent, IBean bean = null);
        
        bool ReturnBean(GameObject beanObject);
        bool ReturnBean(IBean bean);
        bool ReturnBeanWithDelay(IBean bean, float timeDelay);
        bool ReturnBeanWithDelay(GameObject o, float timeDelay);

        GameObject PrefabOf(GameObject pooledObject);
        bool IsTest();
    }
}
