/*
 * Implements a Unity dependency-injection context that holds singleton beans, pools prefab-based
 * prototype beans and fills [Inject] fields by reflection. At startup InitBeans sets up prototype
 * pools first, then registers singletons from instantiated prefabs, preset objects and scene roots
 * marked with SingletonAttribute. It injects their fields, runs PostResolved in dependency order
 * and activates them. CreatePrototype overloads pick a pool by bean type or prefab, and
 * GetFromPool takes an inactive copy, gives it a local context, links it to an optional master
 * object, injects and post-resolves its beans and activates it. Lookups climb from a bean's own
 * object through its masters to the singletons, then the global context and test mocks. ReturnBean
 * reverses this: pre-return callbacks, returning child objects, before-return events, clearing
 * injected fields and parking the copy under its pool wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Brarorix.Injectro.Core
{

    /// <summary> Основной контекст внедрения зависимостей.
    /// <example>
    /// <code> var bean = Context.GetBean SomeBean();</code>
    /// </example>
    /// </summary>
    public class BaseInjectroContext : MonoBehaviour, InjectroContext, IBean
    {
        /// <summary>
        /// Classes in this set end the walk up a bean's class hierarchy in GetBeanTypes, so
        /// framework base classes never become lookup keys.
        /// </summary>
        private static readonly HashSet<Type> IgnoredTypes = new HashSet<Type>(new[] {typeof(MonoBehaviour), typeof(Component), typeof(IPreReturned), typeof(IPostResolved), typeof(IKnowALoss), typeof(IBean) });// просто оптимизация

        /// <summary>
        /// Instance fields of any visibility; used both to find [Inject] fields for injection and
        /// to clear them when a copy is returned.
        /// </summary>
        private static readonly BindingFlags IocFieldsFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        
        /// <summary>
        /// Prefabs instantiated once under this context at startup; their IBean components become
        /// singletons. They are expected to be inactive.
        /// </summary>
        public List<GameObject> SingletonBeanPrefabs;
        
        /// <summary>
        /// Existing scene objects registered as singletons without instantiation; they are expected
        /// to be inactive so that activation happens after injection.
        /// </summary>
        public List<GameObject> SingletonBeanPresetObjects;
        
        /// <summary>
        /// Prefabs that get a pool with two pre-made copies at startup through
        /// InitPrototypeConfigs.
        /// </summary>
        public List<GameObject> PrototypeBeanPrefabs;

        /// <summary>
        /// When set, a single-bean lookup that finds nothing falls back to Mocks.GetMock instead of
        /// throwing.
        /// </summary>
        [Space(10)] public bool IsTestContext;
        /// <summary>
        /// Enables logging of injection steps, pool exhaustion and post-resolve loops, and the
        /// context dump before exceptions.
        /// </summary>
        public bool IsDebug;

        /// <summary>
        /// Returns the live singleton map held in the field.
        /// </summary>
        public MultiMap<Type, IBean> SingletonContext => singletonContext;

        // key - префаб, value-список созданных на его основе GO
        private IDictionary<string, List<GameObject>> storage = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Maps each pooled copy currently handed out to the prefab name of its pool; presence here
        /// is what marks a copy as in use for returns, events and far-bean searches.
        /// </summary>
        private IDictionary<GameObject, string> itemsInUse = new Dictionary<GameObject, string>();
        /// <summary>
        /// Pool configs keyed by prefab name; filled only by InitCustomConfig, so GetFromPool can
        /// use a pool only after that call.
        /// </summary>
        private IDictionary<string, PoolConfig> poolConfigsByName = new Dictionary<string, PoolConfig>();

        /// <summary>
        /// Holds callbacks registered per in-use object; ReturnBean runs them.
        /// </summary>
        private ContextEventProcessor beforReturnEventProcessor = new ContextEventProcessor();

        /// <summary>
        /// Each bean component found on a handed-out copy maps to that copy; entries are removed on
        /// return, so singletons and returned beans resolve to null.
        /// </summary>
        private IDictionary<IBean, GameObject> prototypeBeansToOwnGameObject = new Dictionary<IBean, GameObject>();

        /// <summary>
        /// Per in-use copy, the bean types found on it mapped to its beans; this is the first level
        /// searched when resolving for a bean on that copy.
        /// </summary>
        private IDictionary<GameObject, MultiMap<Type, IBean>> gameObjectToLocalContexts = new Dictionary<GameObject, MultiMap<Type, IBean>>();

        /// <summary>
        /// Связка GameObject и тех, кого он породил.
        /// </summary>
        private IDictionary<GameObject, LinkedList<GameObject>> masterToChild = new Dictionary<GameObject, LinkedList<GameObject>>();

        /// <summary>
        /// Reverse of masterToChild: each child copy to the object it was created under, climbed
        /// during resolution.
        /// </summary>
        private IDictionary<GameObject, GameObject> childToMaster = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Every bean type of every pooled prefab mapped to its pool configs; more than one config
        /// for a type makes CreatePrototype log an error and use the one TryGetValue yields.
        /// </summary>
        private MultiMap<Type, PoolConfig> beanToPoolConfig = new MultiMap<Type, PoolConfig>();

        /// <summary>
        /// Lookup map for singletons and the last level of every master-chain walk;
        /// GetBeanLocalContext returns it for a null object.
        /// </summary>
        private MultiMap<Type, IBean> singletonContext = new MultiMap<Type, IBean>(); // <taype of bean, bean>
        /// <summary>
        /// Distinct singleton beans, used to inject and post-resolve each once and to skip ones
        /// already registered while scanning the scene.
        /// </summary>
        private HashSet<IBean> singletonBeans = new HashSet<IBean>();
        /// <summary>
        /// Optional outside map, set once through SetGlobalContext and searched after the master
        /// chain and singletons.
        /// </summary>
        private MultiMap<Type, IBean> globalContext = new MultiMap<Type, IBean>();

        [Serializable]
        public class PoolConfig
        {
            /// <summary>
            /// Source prefab; its name keys storage and poolConfigsByName.
            /// </summary>
            public GameObject Prefab;

            /// <summary>
            /// Parent object for idle copies, created by InitCustomConfig.
            /// </summary>
            private GameObject wrapper;

            /// <summary>
            /// Number of copies handed out and not yet returned; GetFromPool uses it to size growth
            /// and to enforce MaximumCount.
            /// </summary>
            private int itemsInUse;

            public GameObject Wrapper { get { return wrapper;} set { wrapper = value; } }
            public int ItemsInUse { get { return itemsInUse;} set { itemsInUse = value; } }

            /// <summary>
            /// Copies made up front by InitCustomConfig.
            /// </summary>
            public int InitialCount = 2;
            /// <summary>
            /// Upper bound on ItemsInUse; when it is reached and no idle copy is left, GetFromPool
            /// returns null.
            /// </summary>
            public int MaximumCount = 100;
            
            /// <summary>
            /// Concrete component types implementing IBean found anywhere in the prefab, used to
            /// find the same components on each copy.
            /// </summary>
            public HashSet<Type> IBeanComponents = new HashSet<Type>();

            /// <summary>
            /// Lookup keys produced by GetBeanTypes for those components; a copy's component is
            /// registered in its local context under each key it is an instance of.
            /// </summary>
            public List<Type> BeanTypes = new List<Type>();

        }

        /// <summary>
        /// Resolves the losing bean's object and delegates; if lossingBean is not part of a
        /// handed-out copy, the object is null and nothing is registered.
        /// </summary>
        public void MakeBeanKnowALoss<T>(T bean, IBean lossingBean) where T: IBean, IKnowALoss
        {
            MakeBeanKnowALoss(bean, GetOwnGameObject(lossingBean), lossingBean);
        }

        /// <summary>
        /// Registers a callback on the losing object that calls bean.KnowALoss while that object is
        /// being returned. The callback skips the call when bean belongs to a copy that is no
        /// longer in use; a bean with no own object, such as a singleton, is always told. Because
        /// ReturnBean returns child copies before running these events, a listener on a child of
        /// the losing object is not notified.
        /// </summary>
        public void MakeBeanKnowALoss<T>(T bean, GameObject lossingObject, IBean lossingBean = null) where T : IBean, IKnowALoss
        {
            // Captured once at registration, not looked up again at return time.
            var ownGameObject = GetOwnGameObject(bean);
            AddBeforeReturnEvent(lossingObject, (returningObject, returningBean) =>
            {
                if (ownGameObject == null || itemsInUse.ContainsKey(ownGameObject))
                {
                    bean.KnowALoss(returningObject, returningBean);
                }

            }, lossingBean);
        }

        /// <summary>
        /// Returns the first bean of type T that FindFarBeans reaches, or null when none is found.
        /// </summary>
        public T FarBean<T>(IBean closestMasterBean = null) where T:IBean
        {
            T resultingBean = (T)((object)null);
                       
            FindFarBeans<T>( (bean) => { resultingBean = bean; }, closestMasterBean);
            return resultingBean;
        }

        /// <summary>
        /// Collects every match; a master's bean is reached once for each descendant copy walked,
        /// so it can appear more than once.
        /// </summary>
        public ICollection<T> FarBeans<T>(IBean closestMasterBean = null) where T:IBean
        {
            ICollection<T> resultingBeans = new List<T>();
            FindFarBeans<T>( (bean) => 
                {
                    resultingBeans.Add(bean);
                }, 
                closestMasterBean, false);

            return resultingBeans;
        }

        /// <summary>
        /// From each in-use copy, climbs through its masters to the singleton context and calls
        /// action for each bean registered under typeof(T). Throws unless T is a bean type of some
        /// pooled prefab. A walk ends after the singleton context, or at the level whose local
        /// context holds closestMasterBean under its runtime type. With singleResult it returns
        /// after the first call to action.
        /// </summary>
        private void FindFarBeans<T>(Action<T> action, IBean closestMasterBean = null, bool singleResult = true) where T : IBean
        {
            if(!beanToPoolConfig.ContainsKey(typeof(T)))
            {
                throw new NoSuchBeanException("Cannot find related pool config to bean type: " + typeof(T));
            }


            var activeBeansBeanTypes = beanToPoolConfig.Values;

            // Which match FarBean returns when several exist depends on the enumeration order of
            // itemsInUse.
            foreach (var itemInUse in itemsInUse)
            {
                var gameObject = itemInUse.Key;

                while (true) 
                {
                    var registeredBeans = GetBeanLocalContext(gameObject);

                    IBean bean;

                    foreach(T valueResult  in registeredBeans.ValuesByKey<T>(typeof(T)))
                    {
                        action(valueResult);
                        if(singleResult)
                        {
                            return;
                        }
                    }

                    // The stop test looks closestMasterBean up by its concrete type, so it stops
                    // only at a level where that exact bean is registered under its runtime type.
                    if (gameObject == null || (closestMasterBean != null && registeredBeans.TryGetValue(closestMasterBean.GetType(), out bean) && closestMasterBean.Equals(bean)))
                    {
                        break;
                    }

                    // With no master, TryGetValue sets gameObject to null; the next pass then
                    // reads the singleton context and the null check ends the walk.
                    childToMaster.TryGetValue(gameObject, out gameObject);
                }
            }

        }

        /// <summary>
        /// Resolves relative to the object that owns contextBean; for a singleton or null
        /// contextBean the search starts at the singleton context.
        /// </summary>
        public T GetBean<T>(IBean contextBean) where T : IBean
        {
            return GetBean<T>(GetOwnGameObject(contextBean));
        }

        /// <summary>
        /// Casts the result of the object-based lookup to T; the private GetBean defines the search
        /// order and throws when nothing matches.
        /// </summary>
        public T GetBean<T>(GameObject ownBeanGameObject = null) where T : IBean
        {
            return (T)GetBean(typeof(T), ownBeanGameObject);
        }


        /// <summary>
        /// Like GetBean&lt;T&gt;(IBean), but collects matches from every level instead of stopping
        /// at the first.
        /// </summary>
        public ICollection<T> GetBeans<T>(IBean contextBean) where T : IBean
        {
            return GetBeans<T>(GetOwnGameObject(contextBean));
        }

        public ICollection<T> GetBeans<T>(GameObject ownBeanGameObject = null) where T : IBean
        {
            return GetBeans<T>(typeof(T), ownBeanGameObject);
        }

        /// <summary>
        /// Returns the pooled copy owning contextBean, or null for null input, singleton beans and
        /// beans whose copy has been returned.
        /// </summary>
        public GameObject GetOwnGameObject(IBean contextBean)
        {
            GameObject gameObject = null;
            if (contextBean != null) prototypeBeansToOwnGameObject.TryGetValue(contextBean, out gameObject);
            return gameObject;
        }

        /// <summary>
        /// Zero position and identity rotation; the pool is chosen by T.
        /// </summary>
        public T CreatePrototype<T>(IBean masterBean, Transform parent = null) where T : IBean
        {
            return CreatePrototype<T>(Vector3.zero, Quaternion.identity, masterBean, parent);
        }

        /// <summary>
        /// The master bean is translated to its own object, which becomes the new copy's master.
        /// </summary>
        public T CreatePrototype<T>(Vector3 position, Quaternion rotation, IBean masterBean, Transform parent = null) where T : IBean
        {
            return CreatePrototype<T>(position, rotation, parent, GetOwnGameObject(masterBean));
        }

        public T CreatePrototype<T>(Transform parent = null, GameObject masterGameObject = null) where T : IBean
        {
            return CreatePrototype<T>(Vector3.zero, Quaternion.identity, parent, masterGameObject);
        }

        public T CreatePrototypeFromPrefab<T>(GameObject prefab, Transform parent, IBean masterBean) where T : IBean
        {
            return CreatePrototypeFromPrefab<T>(prefab, parent, GetOwnGameObject(masterBean));
        }

        public T CreatePrototypeFromPrefab<T>(GameObject prefab, Transform parent = null, GameObject masterGameObject = null) where T : IBean
        {
            return CreatePrototypeFromPrefab<T>(prefab, Vector3.zero, Quaternion.identity, parent, masterGameObject);
        }

        public T CreatePrototypeFromPrefab<T>(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, IBean masterBean = null) where T : IBean
        {
            return CreatePrototypeFromPrefab<T>(prefab, position, rotation, parent, GetOwnGameObject(masterBean));
        }

        /// <summary>
        /// Creates the pool for prefab on first use, keyed by the prefab's name and starting with
        /// two copies, then takes a copy from it. Because the key is the name, another prefab with
        /// the same name reuses the existing pool.
        /// </summary>
        public T CreatePrototypeFromPrefab<T>(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null, GameObject masterGameObject = null) where T : IBean
        {
            PoolConfig poolConfig;
            if (!poolConfigsByName.TryGetValue(prefab.name, out poolConfig))
            {                
                poolConfig = InitPoolingPrefab(prefab, 2);

                //Магия для Инструмента
                InitCustomConfig(poolConfig);
            }

            return CreatePrototype<T>(position, rotation, parent, masterGameObject, poolConfig);
        }

        /// <summary>
        /// Without an explicit poolConfig the pool is found by typeof(T); a type with no pool dumps
        /// the context when debugging and throws NoSuchBeanException. The result is the component
        /// registered on the copy under exactly T, so with an explicit config whose prefab has no T
        /// key a copy is taken but null is returned.
        /// </summary>
        public T CreatePrototype<T>(Vector3 position, Quaternion rotation, Transform parent = null, GameObject masterGameObject = null, PoolConfig poolConfig = null) where T : IBean
        {
            if (poolConfig == null)
            {
                if (!beanToPoolConfig.TryGetValue(typeof(T), out poolConfig))
                {
                    LogAdditionalInfo();
                    throw new NoSuchBeanException("Cannot allocate prefab with provided IBean: " + typeof(T));
                }
                else
                {
                    // Duplicate registrations for T are reported but still resolved.
                    if (beanToPoolConfig.ValuesCount(typeof(T)) > 1) Debug.LogErrorFormat("Injectro: Resolving duplicate prefabs for type: {0}", typeof(T));
                }
            }

            return GetFromPool<T>(poolConfig.Prefab.name, position, rotation, parent, masterGameObject);
        }

        /// <summary>
        /// Uses the component's GameObject as the prefab.
        /// </summary>
        public PoolConfig InitPoolingPrefab(Component prefab, int initialCount = 2)
        {
            return InitPoolingPrefab(prefab.gameObject, initialCount);
        }

        /// <summary>
        /// Builds a pool config and registers every bean type found on the prefab's components in
        /// beanToPoolConfig. It creates no storage, wrapper or name entry; InitCustomConfig must
        /// follow before GetFromPool can use the pool.
        /// </summary>
        public PoolConfig InitPoolingPrefab (GameObject prefab, int initialCount = 2)
        {
			// Unity appends "(Clone)" to instantiated copies, so this rejects such objects by
			// name.
			if(prefab.name.Contains("(Clone)"))
			{
				throw new InjectroException ("Prefab based objects are only allowed");
			}
            

            PoolConfig poolConfig = new PoolConfig {
                Prefab = prefab,
                InitialCount = initialCount
            };

            // true includes inactive children, which matters because pooled prefabs are expected
            // to be inactive.
            Component[] components = prefab.GetComponentsInChildren<Component>(true);
            foreach (Component component in components)
            {
                if (component is IBean)
                {
                    poolConfig.IBeanComponents.Add(component.GetType());
                    foreach (Type type in GetBeanTypes((IBean)component))
                    {
                        beanToPoolConfig.Add(type, poolConfig);
                        poolConfig.BeanTypes.Add(type);
                    }
                }
            }

            return poolConfig;
        }

        /// <summary>
        /// Virtual so subclasses can change how copies are made; singleton prefabs and pool copies
        /// are both created here.
        /// </summary>
        protected virtual GameObject InstatiateGameObject (GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Instantiate(prefab, position, rotation, parent);
        }


        /// <summary>
        /// Returns false without registering when bean is null or is not part of a handed-out copy.
        /// </summary>
        public bool AddBeforeReturnEvent(IBean bean, ContextEventProcessor.ContextEvent contextEvent)
        {
            if (bean == null)
            {
                return false;
            }

            GameObject ownGameObject = GetOwnGameObject(bean);

            if (ownGameObject == null)
            {
                return false;
            }

            return AddBeforeReturnEvent(ownGameObject, contextEvent, bean);
        }

        /// <summary>
        /// Registers only for objects currently in itemsInUse; the callback runs during that
        /// object's next ReturnBean.
        /// </summary>
        public bool AddBeforeReturnEvent(GameObject ownGameObject, ContextEventProcessor.ContextEvent contextEvent, IBean bean = null)
        {
            if (ownGameObject == null)
            {
                return false;
            }

            if (itemsInUse.ContainsKey(ownGameObject))
            {
                beforReturnEventProcessor.AddEvent(ownGameObject, contextEvent, bean);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an in-use pooled copy and reports true; null or objects not in use give false.
        /// PreReturned runs on its beans first, then child copies are returned recursively, then
        /// before-return events run while ownership and local contexts still exist. After that the
        /// copy is deactivated, its injected fields cleared and its bookkeeping removed, and it is
        /// parked under the pool wrapper at the origin.
        /// </summary>
        public bool ReturnBean(GameObject beanObject)
        {
            if (beanObject != null && itemsInUse.ContainsKey(beanObject))
            {
                string poolItemName = itemsInUse[beanObject];
                PoolConfig poolConfig = poolConfigsByName[poolItemName];

                LinkedList<IBean> underMyBeansWhoPreReturned = new LinkedList<IBean>();
                // Beans are gathered from the whole hierarchy, including inactive children, before
                // any callback runs.
                foreach (Type myComponentType in poolConfig.IBeanComponents)
                {
                    Component[] components = beanObject.GetComponentsInChildren(myComponentType, true);
                    if (components != null)
                    {
                        foreach (Component component in components)
                        {
                            IBean bean = component as IBean;
                            underMyBeansWhoPreReturned.AddLast(bean);
                        }
                    }
                }

                foreach (IBean bean in underMyBeansWhoPreReturned)
                {
                    IPreReturned preReturned = bean as IPreReturned;
                    if (preReturned != null)
                    {
                        preReturned.PreReturned();
                    }
                }

                // Children go first, so their PreReturned and events run after this copy's
                // PreReturned but before this copy's events.
                ReturnSlaveBeans(beanObject);

                beforReturnEventProcessor.InvokeEvents(beanObject);

                // Deactivated before fields are cleared, so OnDisable handlers still see injected
                // references.
                beanObject.SetActive(false);

                poolConfig.ItemsInUse--;
                
                foreach (IBean bean in underMyBeansWhoPreReturned)
                {
                    // Nulls the [Inject] fields so a reused copy keeps no references from its
                    // previous use; GetFromPool injects again.
                    ClearBeanFields(bean);
                    prototypeBeansToOwnGameObject.Remove(bean);
                }

                gameObjectToLocalContexts.Remove(beanObject);
                itemsInUse.Remove(beanObject);
                // Unlinks from the master so the master's later return does not reach this copy
                // again.
                GameObject master;
                if (childToMaster.TryGetValue(beanObject, out master))
                {
                    childToMaster.Remove(beanObject);
                    LinkedList<GameObject> siblings;
                    if (master != null && masterToChild.TryGetValue(master, out siblings))
                    {
                        // Removes this copy from the master's child list.
                        siblings.Remove(beanObject);
                    }
                }
                storage[poolItemName].Add(beanObject);

                // UI objects use SetParent with worldPositionStays false so their local layout
                // values stay relative to the wrapper; other objects use the parent setter, which
                // keeps world position.
                RectTransform rectransform = beanObject.transform as RectTransform;
                if (rectransform != null)
                {
                    rectransform.SetParent(poolConfig.Wrapper.transform, false);
                }
                else
                {
                    beanObject.transform.parent = poolConfig.Wrapper.transform;
                }

                // World position is then reset to the origin.
                beanObject.transform.position = Vector3.zero;

                // Mirrors the increment in GetFromPool.
                itemInUseCount--;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up by the prefab's name, so any object with the same name matches.
        /// </summary>
        public PoolConfig GetConfig (GameObject prefab)
        {
            return GetConfig(prefab.name);
        }

        /// <summary>
        /// Returns null when InitCustomConfig has not set up a pool with that name.
        /// </summary>
        public PoolConfig GetConfig (string poolName)
        {
            PoolConfig config;

            poolConfigsByName.TryGetValue(poolName, out config);


            return config;
        }

        public bool ReturnBean(IBean bean)
        {
            return ReturnBean(GetOwnGameObject(bean));
        }

        public bool ReturnBeanWithDelay(IBean bean, float timeDelay)
        {
            return ReturnBeanWithDelay(GetOwnGameObject(bean), timeDelay);
        }

        /// <summary>
        /// Schedules the return as a coroutine on this context; true only means the object was in
        /// use when scheduled. If it is returned in between, the later ReturnBean finds it absent
        /// and does nothing.
        /// </summary>
        public bool ReturnBeanWithDelay(GameObject o, float timeDelay)
        {
            if (o != null && itemsInUse.ContainsKey(o))
            {
                StartCoroutine(ReturnBeanEnumerator(o, timeDelay));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when pooledObject is null or not currently handed out.
        /// </summary>
        public GameObject PrefabOf(GameObject pooledObject)
        {
            if (pooledObject != null && itemsInUse.ContainsKey(pooledObject))
            {
                string instatiationPrefab = itemsInUse[pooledObject];
                PoolConfig poolConfig = poolConfigsByName[instatiationPrefab];
                return poolConfig.Prefab;
            }

            return null;
        }

        /// <summary>
        /// Prototype pools are created before singletons, so they already exist when singleton
        /// beans are injected and post-resolved.
        /// </summary>
        protected void InitBeans()
        {
            //INITING PROTOTYPES
            InitPrototypeConfigs();

            //INITING SINGLETONS
            InitSingletons();
        }

        /// <summary>
        /// Accepts the map only while the current global context is empty; after a non-empty map is
        /// set, another call throws. Setting an empty map leaves it open to replacement.
        /// </summary>
        protected void SetGlobalContext(MultiMap<Type, IBean> context)
        {
            if (globalContext.Count == 0)
            {
                globalContext = context;
            }
            else throw new InjectroException("GlobalContext is already set");
        }

        /// <summary>
        /// Every listed prefab gets a pool with two copies; a second prefab with a name already
        /// used makes storage.Add in InitCustomConfig throw.
        /// </summary>
        void InitPrototypeConfigs()
        {
            foreach (GameObject prototypeObject in PrototypeBeanPrefabs)
            {
                PoolConfig config = InitPoolingPrefab(prototypeObject, 2);

                InitCustomConfig(config);
            }
        }

        /// <summary>
        /// Prefabs are instantiated under this context, the context registers itself, preset and
        /// instantiated objects register their bean components, and the remaining scene roots are
        /// scanned for SingletonAttribute. Fields are injected and PostResolve runs only after all
        /// registrations, and the collected objects are activated last, which is why they are
        /// expected to start inactive.
        /// </summary>
        void InitSingletons()
        {
            List<GameObject> initedSingleons = new List<GameObject>();

            foreach (GameObject singletonBean in SingletonBeanPrefabs)
            {
                // Copies are parented to this context's object.
                GameObject singletonObject = InstatiateGameObject(singletonBean.gameObject, Vector3.zero, Quaternion.identity, gameObject.transform);
                if(singletonBean.gameObject.activeSelf)
                {
                    Debug.LogErrorFormat("Prefab {0} .activeSelf should be set to false. Otherwise invokation order will be violated.", singletonBean.gameObject.name);
                }

                initedSingleons.Add(singletonObject);
            }

            //INIT CONTEXT IN SINGLETON (ня)
            AddToSingletonContext(this);

            // Scene roots not yet handled; removing this context and the manual singletons leaves
            // only roots to scan.
            List<GameObject> notInitedObjects = new List<GameObject>(gameObject.scene.GetRootGameObjects());

            notInitedObjects.Remove(gameObject);

            List<GameObject> manualSingletons = new List<GameObject>();
            manualSingletons.AddRange(SingletonBeanPresetObjects);
            manualSingletons.AddRange(initedSingleons);

            foreach (GameObject initedObject in manualSingletons)
            {
                notInitedObjects.Remove(initedObject);
                if (initedObject.gameObject.activeSelf)
                {
                    Debug.LogErrorFormat("Singleton's {0} .activeSelf should be set to false. Otherwise invokation order will be violated.", initedObject.gameObject.name);
                }

                // Includes inactive components, since these objects are expected to be inactive
                // here.
                Component[] components = initedObject.GetComponentsInChildren<Component>(true);
                foreach (Component component in components)
                {
                    if (component is IBean)
                    {
                        AddToSingletonContext(component as IBean);
                    }
                }
            }

            //SEARCH FOR NOT-INITED SINGLETONS
            IEnumerable<GameObject> scannedObjects = ScanForSingletons(notInitedObjects);
            // Scanned roots join the list so they are activated too.
            manualSingletons.AddRange(scannedObjects);

            //INJECTING SINGLETONS AND CONTEXT FIELDS
            //Тут мы пробегаемся по всем записанным в контексте объектам,
            //Всем InjectAttribute-аннотированным полям присваиваем ссылку на беан из контекста подходящий по типу
            foreach (IBean bean in singletonBeans)
            {
                // Every singleton is registered before any is injected, so a field can refer to a
                // singleton that appears later in the lists.
                InjectBeanFields(bean);
            }

            PostResolve(singletonBeans);


            //ENABLE SINGLETONS OBJECTS
            foreach (GameObject singleton in manualSingletons)
            {
                // For objects kept inactive until now, OnEnable (and Awake on first activation)
                // runs after injection and PostResolved.
                singleton.SetActive(true);
            }
        }

        /// <summary>
        /// Calls PostResolved on the given beans in dependency order. Beans without IPostResolved,
        /// or whose class is a global-context key, are free at once. A bean with
        /// PostResolveDependencyAttribute waits for the listed types; one without it waits for the
        /// types of its [Inject] fields, and is free at once if it has none. Only types some bean
        /// in the set provides are waited for. Each round, freed beans strike their types from the
        /// others' waiting sets, and beans left with empty sets are freed and post-resolved.
        /// </summary>
        void PostResolve(ICollection<IBean> beans)
        {
            // Keyed by concrete type, so two beans of one class share one entry; the catch skips
            // the second Add.
            Dictionary<Type, ICollection<Type>> beanToTypes = new Dictionary<Type, ICollection<Type>>();

            // Union of all types provided by the set; waiting sets are cut down to these, so a
            // dependency on a type nobody provides never blocks.
            HashSet<Type> registeredTypes = new HashSet<Type>();
            foreach (IBean bean in beans)
            {
                ICollection<Type> types = GetBeanTypes(bean);

                try
                {
                    beanToTypes.Add(bean.GetType(), types);
                }
                catch (ArgumentException e)
                {
                    //ignore duplicate in this scenario
                }

                foreach (Type type in types)
                {
                    registeredTypes.Add(type);
                }
            }


            ICollection<IBean> freeBeans = new HashSet<IBean>();
            IDictionary<IBean, HashSet<Type>> typesToResolveDependency = new Dictionary<IBean, HashSet<Type>>();
            IDictionary<IBean, HashSet<Type>> typesToInject = new Dictionary<IBean, HashSet<Type>>();

            foreach (IBean bean in beans)
            {
                if (!(bean is IPostResolved) || globalContext.ContainsKey(bean.GetType()))
                {
                    //быстрый просмотр для бинов без IPostResolved (или если эти бины есть в глобалах, неочевидно почему)
                    freeBeans.Add(bean);
                }
                else
                {
                    IPostResolved postResolvedBean = bean as IPostResolved;
                    // null when the bean has no PostResolveDependencyAttribute with a non-null
                    // list.
                    HashSet<Type> dependencyTypes = GetDependencies(postResolvedBean);
                    if (dependencyTypes == null)
                    {
                        //если не указаны зависимости, но наследуется IPostResolved, то его инжектим сразу
                        ICollection<FieldInfo> fields = GetFieldsWithAttribute(postResolvedBean.GetType(), IocFieldsFlags, typeof(InjectAttribute));
                        HashSet<Type> postResolveTypes = new HashSet<Type>(); // это типы, через которые можно вычислить зависимости
                        foreach (FieldInfo field in fields)
                        {
                            postResolveTypes.Add(field.FieldType);
                        }

                        if (postResolveTypes.Count == 0)
                        {
                            //если нет инжектнутых полей, то сразу его считаем готовым
                            freeBeans.Add(postResolvedBean);
                        }
                        else
                        {
                            HashSet<Type> typesWithDependencies = new HashSet<Type>();
                            // Keeps only field types that appear in registeredTypes.
                            foreach (Type fieldTypes in postResolveTypes)
                            {
                                foreach (Type type in registeredTypes)
                                {
                                    if (fieldTypes == type)
                                    {
                                        typesWithDependencies.Add(type);
                                        break;
                                    }
                                }
                            }

                            //адресовываем бин как инжектора, чтобы позже его проинжектить
                            typesToInject.Add(postResolvedBean, typesWithDependencies);
                        }
                    }
                    else
                    {
                        HashSet<Type> typesWithDependencies = new HashSet<Type>();
                        foreach (Type dependency in dependencyTypes)
                        {
                            foreach (Type type in registeredTypes)
                            {
                                if (dependency == type)
                                {
                                    typesWithDependencies.Add(dependency);
                                    break;
                                }
                            }
                        }

                        //адресовываем бин как зависимого
                        typesToResolveDependency.Add(postResolvedBean, typesWithDependencies);
                    }
                }
            }

            //Пост проинжектим сразу всех которым не надо инжектить данные
            foreach (IBean freeBean in freeBeans)
            {
                // Free beans are post-resolved before the loop, which then uses them to release
                // others.
                IPostResolved postResolved = freeBean as IPostResolved;
                if (postResolved != null)
                {
                    postResolved.PostResolved();
                }
            }

            //разрешаем регистрацию для бинов
            while (freeBeans.Count != 0)
            {
                //освобождаем бины
                foreach (IBean bean in freeBeans)
                {
                    // beanToTypes is keyed by class, so any bean of that class yields the same
                    // types.
                    ICollection<Type> types = null;
                    if (!beanToTypes.TryGetValue(bean.GetType(), out types))
                    {
                        // Every bean passed in had its class added to beanToTypes above, so this
                        // lookup succeeds for them.
                        throw new InjectroException("Should not happened.");
                    }

                    //уменьшаем требуемую для пост обработки зависимости
                    typesToResolveDependency.Remove(bean);

                    foreach (KeyValuePair<IBean, HashSet<Type>> pair in typesToResolveDependency)
                    {
                        HashSet<Type> depTypes = pair.Value;
                        // Example: A waits on {IB}; once B, which provides IB, is freed, IB is
                        // removed and A's set is empty, so A is freed in the next check.
                        depTypes.RemoveWhere(itemValue => types.Contains(itemValue));
                    }


                    //уменьшаем требуемую для пост обработки зависимости
                    typesToInject.Remove(bean);

                    foreach (KeyValuePair<IBean, HashSet<Type>> pair in typesToInject)
                    {
                        HashSet<Type> depTypes = pair.Value;
                        depTypes.RemoveWhere(itemValue => types.Contains(itemValue));
                    }

                }

                // The set is refilled below with newly unblocked beans; the loop ends when a round
                // frees none.
                freeBeans.Clear();

                //читаем новые зависимости
                ICollection<IBean> dependentBeans = new HashSet<IBean>();
                // Beans stay in these maps until freed, so each round rechecks all still-waiting
                // beans.
                foreach (KeyValuePair<IBean, HashSet<Type>> pair in typesToResolveDependency)
                {
                    dependentBeans.Add(pair.Key);
                }

                foreach (KeyValuePair<IBean, HashSet<Type>> pair in typesToInject)
                {
                    dependentBeans.Add(pair.Key);
                }

                foreach (IBean dependentBean in dependentBeans)
                {
                    HashSet<Type> depTypes = null;
                    HashSet<Type> injTypes = null;

                    if (typesToResolveDependency.TryGetValue(dependentBean, out depTypes))
                    {
                        // A bean sits in only one map; the dependency map is checked first.
                        if (depTypes == null || depTypes.Count == 0) freeBeans.Add(dependentBean);
                    }
                    else if(typesToInject.TryGetValue(dependentBean, out injTypes))
                    {
                        if (injTypes == null || injTypes.Count == 0) freeBeans.Add(dependentBean);

                    }
                }

                //пост обработка для бинов у которых есть пост резолвер
                foreach (IBean bean in freeBeans)
                {
                    IPostResolved postResolved = bean as IPostResolved;
                    if (postResolved != null)
                    {
                        postResolved.PostResolved();
                    }
                }
            }

            // Explicit dependencies still waiting after the loop mean a cycle; this throws listing
            // the unresolved beans.
            if (typesToResolveDependency.Count != 0)
            {
                string s = "";
                foreach (KeyValuePair<IBean, HashSet<Type>> pair in typesToResolveDependency)
                {
                    s += pair.Key + ", ";
                }
                throw new InjectroException("Can not post resolve beans: [" + s + "].\nDependencies loop found.");
            }

            // Beans still waiting only on injected types are reported as a warning in debug mode
            // and never get PostResolved.
            if (typesToInject.Count != 0)
            {
                string s = "";
                foreach(KeyValuePair<IBean, HashSet<Type>> pair in typesToInject)
                {
                    s += pair.Key + ", ";
                }

                if (IsDebug)
                {
                    Debug.LogWarning("Can not post resolve beans: [" + s + "].\nInjects loop found.");
                }
            }
        }

        /// <summary>
        /// Returns the fields found with flags that carry attribute directly on the field.
        /// </summary>
        private ICollection<FieldInfo> GetFieldsWithAttribute(Type type, BindingFlags flags, Type attribute)
        {
            ICollection<FieldInfo> fields = new HashSet<FieldInfo>();
            foreach (FieldInfo field in type.GetFields(flags))
            {
                // GetCustomAttribute gives null when the attribute is absent, and
                // IsInstanceOfType(null) is false.
                if (attribute.IsInstanceOfType(Attribute.GetCustomAttribute(field, attribute, false)))
                {
                    fields.Add(field);
                }
            }
            return fields;
        }

        /// <summary>
        /// Plain cast of input to T; a non-null value of another type throws InvalidCastException.
        /// </summary>
        public T CastExamp1<T>(object input)
        {
            return (T) input;
        }

        /// <summary>
        /// Merges the Dependencies of every PostResolveDependencyAttribute on the bean's class and
        /// its bases; null when none lists any, which PostResolve treats as "use the [Inject]
        /// fields".
        /// </summary>
        private HashSet<Type> GetDependencies(IBean bean)
        {
            if(!(bean is IPostResolved))
            {
                return null;
            }

            HashSet<Type> result = null;

            object[] attributes = bean.GetType().GetCustomAttributes(typeof(PostResolveDependencyAttribute), true);
            foreach (object attribute in attributes)
            {
                PostResolveDependencyAttribute pda = attribute as PostResolveDependencyAttribute;
                if (pda != null && pda.Dependencies != null)
                {
                    if (result == null)
                    {
                        result = new HashSet<Type>();
                    }

                    for (int i = 0; i < pda.Dependencies.Length; i++)
                    {
                        result.Add(pda.Dependencies[i]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the roots with at least one component whose class carries SingletonAttribute;
        /// only the root's own components are checked for it. For each such root, bean components
        /// in its hierarchy are registered unless already present, and the
        /// ScannedSingletonDestroyOnLoad hook is called.
        /// </summary>
        private List<GameObject> ScanForSingletons(List<GameObject> gameObjectsToScan)
        {
            List<GameObject> toReturn = new List<GameObject>();

            foreach (GameObject gameObj in gameObjectsToScan)
            {
                Component[] components = gameObj.GetComponents<Component>();
                bool isSingletonGameObject = false;

                foreach (Component component in components)
                {
                    // A missing script shows up as a null component, and the scan throws on it.
                    if(component == null)
                    {
                        throw new MissingComponentException(String.Format("GameObject ({0}) have some missing components", gameObj) );
                    }
                    SingletonAttribute singletonAttrib = (SingletonAttribute)Attribute.GetCustomAttribute(component.GetType(), typeof(SingletonAttribute), false);

                    if (singletonAttrib != null)
                    {
                        isSingletonGameObject = true;
                        break;
                    }
                }
                
                if (isSingletonGameObject)
                {
                    toReturn.Add(gameObj);

                    // Without the includeInactive argument only components on active objects in
                    // the hierarchy are returned.
                    Component[] innerComponents = gameObj.GetComponentsInChildren<Component>();
                    foreach (Component component in innerComponents)
                    {
                        if (typeof(IBean).IsAssignableFrom(component.GetType()) && !singletonBeans.Contains((component as IBean)))
                        {
                            AddToSingletonContext(component as IBean);
                        }
                    }
					ScannedSingletonDestroyOnLoad(gameObj);
                }
            }

            return toReturn;
        }

		/// <summary>
		/// Empty hook called for each scanned singleton root; subclasses can override it.
		/// </summary>
		protected virtual void ScannedSingletonDestroyOnLoad(GameObject sceneGameObject)
		{

		}

        /// <summary>
        /// Computes the keys a bean is registered under: all interfaces of its class first, then
        /// the class and each base class that still implements IBean, stopping at the first ignored
        /// or non-IBean class.
        /// </summary>
        private ICollection<Type> GetBeanTypes(IBean bean)
        {
            //В этом методе очень важен порядок типов в списке
            Type beanType = bean.GetType();
            // GetInterfaces includes interfaces inherited from base classes.
            List<Type> types = new List<Type>(beanType.GetInterfaces()); //Adding interfaces and sublasses

            while (beanType != null)
            {
                if(IgnoredTypes.Contains(beanType))
                {
                    break;
                }

                // Example: for Foo : Bar with Bar : MonoBehaviour, IBean, Foo and Bar are added,
                // then MonoBehaviour is in IgnoredTypes and the walk stops.
                if(typeof(IBean).IsAssignableFrom(beanType))
                {
                    types.Add(beanType);
                }
                else
                {
                    break;
                }
                beanType = beanType.BaseType;
            }

            //Удаление не сисинглтоновских подтипов
            for (int i = types.Count - 1; i <= 0; i--)
            {
                Type type = types[i];
                if (IgnoredTypes.Contains(type) || typeof(IBean).IsAssignableFrom(type))
                {
                    types.Remove(type);
                }
            }

            return types;
        }

        /// <summary>
        /// The bean goes in under every key from GetBeanTypes, so it can be found by each of them;
        /// singletonBeans receives it only when at least one key exists.
        /// </summary>
        private void AddToSingletonContext (IBean bean)
        {
            foreach (Type type in GetBeanTypes(bean))
            {
                singletonContext.Add(type, bean);
                singletonBeans.Add(bean);
            }
        }
               
        /// <summary>
        /// Fills [Inject] fields of bean by type. ICollection&lt;&gt; and IList&lt;&gt; fields get
        /// all matches through the public GetBeans&lt;T&gt;(IBean), arrays get a typed array from
        /// the non-generic GetBeans, and other fields get one bean, throwing when none resolves.
        /// The first pass uses fields visible on the concrete type; later passes climb base classes
        /// that implement IBean and read their non-public fields, because private base fields are
        /// not returned for the derived type.
        /// </summary>
        private void InjectBeanFields(IBean bean)
        {
            Type beanType = bean.GetType();

            ICollection<FieldInfo> fields = GetFieldsWithAttribute(beanType, IocFieldsFlags, typeof(InjectAttribute));

            while (beanType != null && typeof(IBean).IsAssignableFrom(beanType))
            {
                foreach (FieldInfo field in fields)
                {
                    InjectAttribute injectAttribute = (InjectAttribute) Attribute.GetCustomAttribute(field, typeof(InjectAttribute), false);

                    if (injectAttribute != null)
                    {
                        var fieldType = field.FieldType;
                        var injectedBean = new object();

                        //Берем первый типа, если есть list, icollection или array
                        if (fieldType.IsGenericType && (fieldType.GetGenericTypeDefinition() == typeof(ICollection<>) || fieldType.GetGenericTypeDefinition() == typeof(IList<>)))
                        {
                            var type = fieldType.GetGenericArguments()[0];

                            if (IsDebug) Debug.LogFormat("Processing bean = {0}, [Inject]ing = {1}", bean, type);

                            // Found by name and parameter type, so the generic overload taking an
                            // IBean is picked and closed over the element type.
                            injectedBean = typeof(BaseInjectroContext).GetMethod("GetBeans", new Type[] { typeof(IBean) })
                                                            .MakeGenericMethod(type)
                                                            .Invoke(this, new object[] { bean });
                        }
                        else if (fieldType.IsArray)
                        {
                            if (IsDebug) Debug.LogFormat("Processing bean = {0}, [Inject]ing = {1}", bean, fieldType.GetElementType());

                            // Resolved relative to bean's own object through the private GetBeans.
                            ICollection<IBean> beansFromContext = GetBeans(fieldType.GetElementType(), bean);
                            Array array = Array.CreateInstance(fieldType.GetElementType(), beansFromContext.Count);

                            var iArray = 0;
                            foreach (IBean beanIter in beansFromContext)
                            {
                                array.SetValue(beanIter, iArray++);
                            }

                            injectedBean = array;
                        }
                        else
                        {
                            if (IsDebug) Debug.LogFormat("Processing bean = {0}, [Inject]ing = {1}", bean, fieldType);

                            // Resolves through the master chain, singletons, global context and
                            // mocks; a miss throws NoSuchBeanException.
                            injectedBean = GetBean(fieldType, bean);
                        }

                        field.SetValue(bean, injectedBean);
                    }
                }


                beanType = beanType.BaseType;
                // Base-class fields are fetched without the attribute filter; the check above
                // skips unmarked ones.
                if(beanType != null) fields = beanType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            }
        }


        /// <summary>
        /// Clears only the [Inject] fields found on the concrete type with IocFieldsFlags; marked
        /// private fields of base classes keep their values.
        /// </summary>
        private void ClearBeanFields(IBean bean)
        {
            ICollection<FieldInfo> fields = GetFieldsWithAttribute(bean.GetType(), IocFieldsFlags, typeof(InjectAttribute));
            foreach (FieldInfo field in fields)
            {
                field.SetValue(bean, null);
            }
        }

        /// <summary>
        /// Creates the pool's wrapper under this context, fills storage with InitialCount copies,
        /// then registers the config by prefab name. A second pool with the same name makes
        /// storage.Add throw.
        /// </summary>
        void InitCustomConfig(PoolConfig config)
        {
            string prefabName = config.Prefab.name;

            GameObject poolWrapper = new GameObject(prefabName + "_Pool");
            config.Wrapper = poolWrapper;
            // false keeps the wrapper's local transform; world position is then set to zero.
            poolWrapper.transform.SetParent(transform, false);
            poolWrapper.transform.position = Vector3.zero;

            List<GameObject> list = new List<GameObject>(config.InitialCount);
            storage.Add(prefabName, list);


            for (int i = 0; i < config.InitialCount; i++)
            {
                list.Add(InitObject(config));
            }

            poolConfigsByName.Add(prefabName, config);
        }

        /// <summary>
        /// Creates one copy under the wrapper. If the prefab itself is active, the copy was active
        /// on creation and had already run Awake before being turned off here, which the error log
        /// reports.
        /// </summary>
        GameObject InitObject(PoolConfig config)
        {
              GameObject obj = InstatiateGameObject(config.Prefab, Vector3.zero, Quaternion.identity, config.Wrapper.transform);

            if (config.Prefab.activeSelf)
            {
                Debug.LogErrorFormat("Prefab {0} .activeSelf should be set to false. Otherwise invokation order will be violated.", config.Prefab.name);
                obj.SetActive(false);
            }

            return obj;
        }

        /// <summary>
        /// Incremented in GetFromPool and decremented in ReturnBean: a running count of handed-out
        /// copies across all pools.
        /// </summary>
        private int itemInUseCount;

        /// <summary>
        /// Takes the last idle copy of the named pool, growing the pool when it is empty, and sets
        /// it up in order: placement, in-use record, empty local context, master link, bean
        /// registration, injection, PostResolved, activation. Returns the bean registered under
        /// exactly T, or null when the pool is at MaximumCount.
        /// </summary>
        private T GetFromPool<T>(string poolName, Vector3 position, Quaternion rotation, Transform parent = null, GameObject masterBeanGameObject = null) where T : IBean
        {
            if (!storage.ContainsKey(poolName))
            {
                throw new InjectroException("No such pool named " + poolName);
            }
            IBean resultingBean = null;
            List<GameObject> list = storage[poolName];
            PoolConfig poolConfig = poolConfigsByName[poolName];

            if (list.Count == 0)
            {
                if (poolConfig.ItemsInUse < poolConfig.MaximumCount)
                {
                    // Growth about doubles the copies in use, capped at MaximumCount. Example:
                    // ItemsInUse 3, maximum 100 gives min(100, 6) = 6, so 3 copies are added;
                    // ItemsInUse 70 gives min(100, 140) = 100, so 30 are added. With ItemsInUse 0
                    // nothing is added and the method reaches the final throw.
                    int maxNewItemsCount = Mathf.Min(poolConfig.MaximumCount, poolConfig.ItemsInUse * 2);
                    
                    for (int i = 0; i < maxNewItemsCount - poolConfig.ItemsInUse; i++)
                    {
                        list.Add(InitObject(poolConfig));
                    }
                }
                else
                {
                    if(IsDebug)
                    {
                        Debug.LogWarning(string.Format("InjectroContext: context, named {0} exceed maximum object count {1}", poolName, poolConfig.MaximumCount));
                    }

                    // Callers get null, not an exception, when the pool is full.
                    return (T) ((object)null);
                }
            }

            if (list.Count > 0)
            {
                GameObject obj = list[list.Count - 1];
                // true keeps world position while reparenting; position and rotation are then set
                // in world space.
                obj.transform.SetParent(parent, true);
                obj.transform.position = position;
                obj.transform.rotation = rotation;

                // From here the copy counts as in use for ReturnBean, before-return events and
                // far-bean searches.
                itemsInUse.Add(obj, poolName);
                list.Remove(obj);
                poolConfig.ItemsInUse++;

                // Filled below; injection of this copy's beans looks here first, so beans on the
                // same copy can inject each other.
                MultiMap<Type, IBean> localContext = new MultiMap<Type, IBean>();
                gameObjectToLocalContexts.Add(obj, localContext);

                //SET MASTER BEAN TO FIND DEPENDENCIES
                if (masterBeanGameObject != null)
                {
                    // Links both ways so lookups can climb to the master and the master's return
                    // also returns this copy.
                    LinkedList<GameObject> children;
                    if (!masterToChild.TryGetValue(masterBeanGameObject, out children))
                    {
                        children = new LinkedList<GameObject>();
                        masterToChild.Add(masterBeanGameObject, children);
                    }

                    children.AddLast(obj);

                    childToMaster.Add(obj, masterBeanGameObject);
                }

                List<IBean> insertedBeans = new List<IBean>();

                foreach (Type workingComponentType in poolConfig.IBeanComponents)
                {
                    Component[] components = obj.GetComponentsInChildren(workingComponentType, true);
                    if (components != null)
                    {
                        foreach (Component component in components)
                        {

                            IBean bean = component as IBean;
                            insertedBeans.Add(bean);
                            // Lets GetOwnGameObject find this copy for any bean on it, including
                            // those on nested inactive children.
                            prototypeBeansToOwnGameObject.Add(bean, obj);

                            foreach (Type cType in poolConfig.BeanTypes)
                            {
                                // A component is registered under each config key it satisfies;
                                // the match for T becomes the result.
                                if (cType.IsInstanceOfType(component))
                                {
                                    localContext.Add(cType, bean);
                                    
                                    if (cType == typeof(T))
                                    {
                                        resultingBean = bean;
                                    }
                                }
                            }

                        }
                    }
                }

                // All beans are registered before any is injected, so same-copy dependencies
                // resolve whatever the component order.
                foreach (IBean bean in insertedBeans)
                {
                    InjectBeanFields(bean);
                }

                // PostResolved runs in component order, without the dependency ordering that
                // PostResolve applies to singletons.
                foreach (IBean bean in insertedBeans)
                {
                    IPostResolved postResolved = bean as IPostResolved;
                    if (postResolved != null)
                    {
                        postResolved.PostResolved();
                    }
                }

                itemInUseCount++;
                // Activation comes last so OnEnable (and Awake on first use) of the inactive copy
                // runs after injection.
                obj.SetActive(true);

                return (T)resultingBean;
            }
            // Reached only when the idle list is still empty after growth.
            throw new InjectroException("No such pool named " + poolName);
        }

        public bool IsTest()
        {
            return IsTestContext;
        }

        /// <summary>
        /// Appends indexObject indented by deep tabs, then recurses into the copies created under
        /// it.
        /// </summary>
        void DebugDependencyTree(StringBuilder sb, GameObject indexObject, int deep)
        {
            for(int i = 0; i < deep; i++)
            {
                sb.Append("\t");
            }
            sb.AppendFormat("{0} (id = {1}),\n", indexObject.name, indexObject.GetInstanceID());

            LinkedList<GameObject> children;
            if (masterToChild.TryGetValue(indexObject, out children))
            {
                foreach (GameObject child in children)
                {
                    DebugDependencyTree(sb, child, deep + 1);
                }
            }
                
        }

        /// <summary>
        /// Builds a text dump of the singleton map, each in-use copy's local context and the master
        /// tree; LogAdditionalInfo logs it before exceptions.
        /// </summary>
        public StringBuilder DebugContext()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Singltones: \n");

            foreach (Type type in singletonContext.Keys)
            {
                sb.Append("\t").Append(type).Append(": \n");
                foreach (IBean bean in singletonContext.ValuesByKey(type))
                {
                    sb.Append("\t \t").AppendFormat("{0} (id = {1}),",bean, (bean as Component).GetInstanceID());
                    sb.Append("\n");
                }
            }

            sb.Append("Prototypes: \n");

            foreach (var pair in gameObjectToLocalContexts)
            {
                sb.Append("\t").AppendFormat("{0} (id = {1}),", pair.Key.name, pair.Key.GetInstanceID()).Append(": \n");
                foreach (Type type in pair.Value.Keys)
                {
                    sb.Append("\t \t").Append(type).Append(": \n");
                    foreach (IBean bean in pair.Value.ValuesByKey(type))
                    {
                        sb.Append("\t \t \t").AppendFormat("{0} (id = {1}),", bean, (bean as Component).GetInstanceID());
                        sb.Append("\n");
                    }
                }
            }

            sb.Append("Context tree: \n");

            foreach (GameObject obj in gameObjectToLocalContexts.Keys)
            {
                GameObject master;
                // Tree roots are in-use copies with no master, or whose master is not itself an
                // in-use copy, so each tree is printed once from its top.
                if(!childToMaster.TryGetValue(obj, out master) || !gameObjectToLocalContexts.Keys.Contains(master))
                {
                    DebugDependencyTree(sb, obj, 1);
                }
                
            }

            return sb;
        }

        /// <summary>
        /// Translates contextBean to its own object and delegates.
        /// </summary>
        object GetBean(Type type, IBean contextBean = null)
        {
            return GetBean(type, GetOwnGameObject(contextBean));
        }

        ICollection<IBean> GetBeans(Type type, IBean contextBean = null)
        {
            return GetBeans<IBean>(type, GetOwnGameObject(contextBean));
        }

        /// <summary>
        /// Searches for one bean of type in order: the object's local context (the singleton
        /// context when the object is null), each master up the chain, the singleton context
        /// reached when the chain ends, the global context, then mocks in a test context. When all
        /// miss it dumps the context in debug and throws NoSuchBeanException. A non-null object
        /// without a local context, such as a returned copy, throws InjectroException instead.
        /// </summary>
        object GetBean(Type type, GameObject ownBeanGameObject = null)
        {
            GameObject buildingObject = ownBeanGameObject;

            IBean result;

            if (GetBeanLocalContext(buildingObject).TryGetValue(type, out result))
            {
                return result;
            }
            
            while (buildingObject != null)
            {
                // With no master, TryGetValue sets buildingObject to null, so this lookup reads
                // the singleton context and the loop then ends.
                childToMaster.TryGetValue(buildingObject, out buildingObject);
                if (GetBeanLocalContext(buildingObject).TryGetValue(type, out result))
                {
                    return result;
                }
            }

            // The global context is checked only after singletons and only when it is non-empty.
            if (globalContext != null && globalContext.Count > 0 && globalContext.TryGetValue(type, out result))
            {
                return result;
            }
            
            if (ResolveFromMocks(type, ref result))
            {
                return result;
            }

            LogAdditionalInfo();

            throw new NoSuchBeanException("Couldn't resolve bean by type: " + type);
        }

        /// <summary>
        /// In a test context it always reports success with whatever Mocks.GetMock returns for
        /// type, so GetBean does not throw there.
        /// </summary>
        private bool ResolveFromMocks(Type type, ref IBean bean)
        {
            if (!IsTestContext)
            {
                return false;
            }

            if (IsDebug)
            {
                Debug.LogWarningFormat("Context ({0}) working in test mode", this);
                Debug.LogFormat("No such bean ({0}) in context, trying to resolve from mocks", type);
            }

            bean = Mocks.GetMock(type);

            return true;
        }

        /// <summary>
        /// Collects from every level in the same order as GetBean: own object (or singletons for
        /// null), each master, the singleton context at the end of the chain, then the global
        /// context and mocks, nearest matches first.
        /// </summary>
        ICollection<T> GetBeans<T>(Type type, GameObject ownBeanGameObject = null) where T : IBean
        {
            List<T> result = new List<T>();
            GameObject buildingObject = ownBeanGameObject;
            ICollection<T> beans = GetBeanLocalContext(ownBeanGameObject).ValuesByKey<T>(type);
            result.AddRange(beans);

            while (buildingObject != null)
            {
                childToMaster.TryGetValue(buildingObject, out buildingObject);
                beans = GetBeanLocalContext(buildingObject).ValuesByKey<T>(type);
                result.AddRange(beans);
            }

            if (globalContext.Count > 0)
            {
                beans = globalContext.ValuesByKey<T>(type);
                result.AddRange(beans);
            }

            AppendMocks(type, result);

            return result;
        }

        /// <summary>
        /// Mocks are appended in any debug build, whether or not this is a test context.
        /// </summary>
        private void AppendMocks<T>(Type type, ICollection<T> resultBeans) where T : IBean
        {
            if (Debug.isDebugBuild)
            {
                foreach (T mock in Mocks.GetMocksByKey<T>(type))
                {
                    resultBeans.Add(mock);
                }
            }
        }

        /// <summary>
        /// null gives the singleton context, an object with a local context gives that context, and
        /// any other object dumps debug info and throws InjectroException.
        /// </summary>
        MultiMap<Type, IBean> GetBeanLocalContext(GameObject ownBeanGameObject = null)
        {
            if (ownBeanGameObject != null)
            {
                MultiMap<Type, IBean> result;
                gameObjectToLocalContexts.TryGetValue(ownBeanGameObject, out result);

                if (result != null)
                {
                    return result;
                }
            }
            else
            {
                return singletonContext;
            }
            LogAdditionalInfo();
            throw new InjectroException("No such context for gameObject: " + ownBeanGameObject);
        }

        
        /// <summary>
        /// Iterates over a copy because ReturnBean removes each child from this same list.
        /// </summary>
        void ReturnSlaveBeans(GameObject o)
        {
            LinkedList<GameObject> children;
            if (masterToChild.TryGetValue(o, out children))
            {
                foreach (var masterChild in children.ToArray())
                {
                    ReturnBean(masterChild);
                    childToMaster.Remove(masterChild);
                }
                // The master's child list is dropped once all children are back in their pools.
                masterToChild.Remove(o);
            }
        }

        /// <summary>
        /// Runs as a coroutine of this component, so the delayed return does not happen if this
        /// context's object is deactivated or destroyed first.
        /// </summary>
        IEnumerator ReturnBeanEnumerator(GameObject o, float timeDelay)
        {
            yield return new WaitForSeconds(timeDelay);
            ReturnBean(o);
        }

        /// <summary>
        /// Skips the dump unless IsDebug is set or the build is a development build.
        /// </summary>
        void LogAdditionalInfo()
        {
            if (!IsDebug && !Debug.isDebugBuild)
            {
                return;
            }

            Debug.LogWarning(DebugContext().ToString());
        }
    }
}
