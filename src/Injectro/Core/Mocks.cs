using System;
using System.Collections.Generic;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// Test doubles by bean type: a test context resolves a type it does not hold from here, and in
    /// debug builds GetBeans adds them to its results.
    /// </summary>
    public static class Mocks
    {
        private static MultiMap<Type, IBean> mocks = new MultiMap<Type, IBean>();

        public static void Add<T>(IBean mock) where T : IBean
        {
            mocks.Add(typeof(T), mock);
        }

        /// <summary>
        /// The first mock added for the type, or null.
        /// </summary>
        public static IBean GetMock(Type type)
        {
            IBean mock;
            mocks.TryGetValue(type, out mock);
            return mock;
        }

        public static IEnumerable<T> GetMocksByKey<T>(Type type) where T : IBean
        {
            return mocks.ValuesByKey<T>(type);
        }

        public static void ClearMocks()
        {
            mocks = new MultiMap<Type, IBean>();
        }
    }
}
