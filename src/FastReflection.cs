/*
 * Reads property values and calls methods through delegates compiled from expression trees,
 * keeping one accessor or invoker per PropertyInfo or MethodInfo in shared caches.
 * FastReflection.SetPropertyName finds a runtime property by name on a sample object, gets its
 * accessor from the static PropertyAccessorCache and keeps that accessor's getter; GetValue then
 * applies the getter to any item passed in. FastReflectionCaches creates both caches in its static
 * constructor, and each cache builds an entry through its Create override the first time a key is
 * requested. GetValue returns null until SetPropertyName has succeeded once.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Linq.Expressions;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the fast reflection.
    /// </summary>
    internal class FastReflection
    {
        #region Fields

        /// <summary>
        /// Holds the getter from the last successful SetPropertyName; a failed lookup leaves an
        /// earlier getter in place.
        /// </summary>
        private Func<object, object>? getMethod;

        #endregion

        #region Methods

        internal bool SetPropertyName(string name, object obj)
        {
            // Looks the property up on the runtime type of obj, not on a declared type.
            var propInfo = obj.GetType().GetRuntimeProperty(name);
            IPropertyAccessor? getter = null;

            if (propInfo != null)
            {
                // Repeated calls for the same PropertyInfo reuse one cached accessor instead of
                // building a new one.
                getter = FastReflectionCaches.PropertyAccessorCache.Get(propInfo);
            }

            if (getter != null)
            {
                this.getMethod = getter.GetMethod;
                return true;
            }

            return false;
        }

        internal object? GetValue(object item)
        {
            return this.getMethod != null ? this.getMethod(item) : null;
        }
        #endregion
    }

    internal static class FastReflectionCaches
    {
        static FastReflectionCaches()
        {
            MethodInvokerCache = new MethodInvokerCache();
            PropertyAccessorCache = new PropertyAccessorCache();
        }

        public static IFastReflectionCache<MethodInfo, IMethodInvoker> MethodInvokerCache { get; set; }

        public static IFastReflectionCache<PropertyInfo, IPropertyAccessor> PropertyAccessorCache { get; set; }
    }

    internal class MethodInvokerCache : FastReflectionCache<MethodInfo, IMethodInvoker>
    {
        protected override IMethodInvoker Create(MethodInfo key)
        {
            // New entries come from whatever factory FastReflectionFactories holds at that moment;
            // entries already cached are kept.
            return FastReflectionFactories.MethodInvokerFactory.Create(key);
        }
    }

    internal static class FastReflectionFactories
    {
        static FastReflectionFactories()
        {
            MethodInvokerFactory = new MethodInvokerFactory();
        }

        public static IFastReflectionFactory<MethodInfo, IMethodInvoker> MethodInvokerFactory { get; set; }
    }

    internal class MethodInvokerFactory : IFastReflectionFactory<MethodInfo, IMethodInvoker>
    {
        #region Methods

        public IMethodInvoker Create(MethodInfo key)
        {
            return new MethodInvoker(key);
        }

        /// <summary>
        /// Interface calls forward to the public Create, so both paths return the same kind of
        /// invoker.
        /// </summary>
        IMethodInvoker IFastReflectionFactory<MethodInfo, IMethodInvoker>.Create(MethodInfo key)
        {
            return Create(key);
        }

        #endregion
    }

    internal class PropertyAccessorCache : FastReflectionCache<PropertyInfo, IPropertyAccessor>
    {
        protected override IPropertyAccessor Create(PropertyInfo key)
        {
            return new PropertyAccessor(key);
        }
    }

    internal class MethodInvoker : IMethodInvoker
    {
        #region Fields

        /// <summary>
        /// Compiled once in the constructor, so each Invoke only runs the delegate.
        /// </summary>
        Func<object, object[], object?> invoker;
#pragma warning restore CS8618
        #endregion

        #region Constructors

        public MethodInvoker(MethodInfo methodInfo)
        {
            MethodInfo = methodInfo;
            invoker = CreateInvokeDelegate(methodInfo);
        }

        #endregion

        #region Properties

        public MethodInfo MethodInfo { get; private set; }

        #endregion

        #region Methods

        public object? Invoke(object instance, params object[] parameters)
        {
            return invoker(instance, parameters);
        }

        object? IMethodInvoker.Invoke(object instance, params object[] parameters)
        {
            return Invoke(instance, parameters);
        }

        /// <summary>
        /// Builds and compiles the lambda (instance, parameters) =&gt;
        /// (object)((DeclaringType)instance).Method((P0)parameters[0], (P1)parameters[1], ...).
        /// Each argument is read by position and cast to its parameter type. The call fails if the
        /// array is shorter than the method's parameter list or if an element cannot be converted.
        /// </summary>
        static Func<object, object[], object?> CreateInvokeDelegate(MethodInfo methodInfo)
        {
            var instance = Expression.Parameter(typeof(object), "instance");
            var parameters = Expression.Parameter(typeof(object[]), "parameters");

            var convertedParameters = new List<Expression>();
            var methodParameters = methodInfo.GetParameters();

            for (int i = 0; i < methodParameters.Length; i++)
            {
                var indexedParameter = Expression.ArrayIndex(parameters, Expression.Constant(i));
                var convertedParameter = Expression.Convert(indexedParameter, methodParameters[i].ParameterType);

                convertedParameters.Add(convertedParameter);
            }

            var declaringType = methodInfo.DeclaringType;
            // Static methods take no target, so the instance argument is ignored for them.
            var convertedInstance = methodInfo.IsStatic
                ? null
                : declaringType is not null ? Expression.Convert(instance, declaringType) : null;

            var methodCall = Expression.Call(convertedInstance, methodInfo, convertedParameters);

            // A void call has no value to convert to object, so it is compiled as an Action and
            // wrapped in a function that returns null.
            if (methodCall.Type == typeof(void))
            {
                var executeExpression = Expression.Lambda<Action<object, object?[]>>(methodCall, instance, parameters);
                var execute = executeExpression.Compile();

                return (instance, parameters) =>
                {
                    execute(instance, parameters);

                    return null;
                };
            }
            else
            {
                // Boxes value-type results so that every non-void method fits the same delegate
                // shape.
                var castMethodCall = Expression.Convert(methodCall, typeof(object));
                var lambda = Expression.Lambda<Func<object, object[], object?>>(castMethodCall, new List<ParameterExpression> { instance, parameters });

                return lambda.Compile();
            }
        }

        #endregion
    }

    internal abstract class FastReflectionCache<TKey, TValue> : IFastReflectionCache<TKey, TValue>
        where TKey : class
    {
        protected abstract TValue Create(TKey key);

        /// <summary>
        /// Uses double-checked lookup: a lock-free read first, then a locked re-read, so concurrent
        /// first requests for one key create its value once.
        /// </summary>
        public TValue? Get(TKey key)
        {
            var value = default(TValue);

            if (cache.TryGetValue(key, out value))
            {
                return value;
            }

            // Locks on the key object itself, which is why TKey is constrained to reference types.
            lock (key)
            {
                if (!cache.TryGetValue(key, out value))
                {
                    value = Create(key);
                    cache[key] = value;
                }
            }

            return value;
        }

        /// <summary>
        /// One dictionary per cache instance; entries are only added, never removed.
        /// </summary>
        ConcurrentDictionary<TKey, TValue> cache = new();
    }

    internal interface IFastReflectionCache<TKey, TValue>
    {
        TValue? Get(TKey key);
    }

    internal interface IFastReflectionFactory<TKey, TValue>
    {
        TValue Create(TKey key);
    }

    internal interface IMethodInvoker
    {
        object? Invoke(object instance, params object[] parameters);
    }

    internal interface IPropertyAccessor
    {
        object? GetValue(object instance);

        void SetValue(object instance, object? value);

        Func<object, object> GetMethod { get; }
    }
}
