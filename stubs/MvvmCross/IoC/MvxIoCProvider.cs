// Stand-in for MvvmCross IoC (MvvmCross.IoC): singletons, lazy singletons, types and constructor injection.
using System.Collections.Concurrent;
using System.Reflection;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void RegisterType(Type tFrom, Type tTo);
        void RegisterType(Type t, Func<object> constructor);
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _resolvers = new();

        /// <summary>Creates a new, empty provider and makes it Mvx.IoCProvider.</summary>
        public static IMvxIoCProvider Initialize()
        {
            // Each call in this stub builds a new, empty provider and replaces Mvx.IoCProvider,
            // dropping every earlier registration. MvvmCross returns the existing instance when
            // one is already set up.
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            return provider;
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));
        public bool CanResolve(Type type) => _resolvers.ContainsKey(type);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_resolvers.TryGetValue(type, out var resolver))
                return resolver();
            throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            resolved = null;
            if (!_resolvers.TryGetValue(type, out var resolver))
                return false;
            try
            {
                resolved = resolver();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var arguments = new object[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out var argument))
                        arguments[i] = argument;
                    else if (parameters[i].HasDefaultValue)
                        arguments[i] = parameters[i].DefaultValue;
                    else
                        ok = false;
                }
                if (ok)
                {
                    try
                    {
                        return ctor.Invoke(arguments);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        throw new MvxIoCResolveException($"Failed to construct {type.FullName}: {e.InnerException.Message}") { Source = e.InnerException.ToString() };
                    }
                }
            }
            throw new MvxIoCResolveException($"Failed to construct {type.FullName}: no constructor whose parameters can be resolved");
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => RegisterSingleton(typeof(TInterface), theObject);
        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class => RegisterSingleton(typeof(TInterface), () => theConstructor());
        public void RegisterSingleton(Type tInterface, object theObject) => _resolvers[tInterface] = () => theObject;

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor) => _resolvers[tInterface] = Once(theConstructor);

        /// <summary>Runs the constructor on first use and hands out that one instance afterwards.</summary>
        internal static Func<object> Once(Func<object> theConstructor)
        {
            object instance = null;
            var gate = new object();
            return () =>
            {
                lock (gate)
                    return instance ??= theConstructor();
            };
        }

        public void RegisterType(Type tFrom, Type tTo) => _resolvers[tFrom] = () => IoCConstruct(tTo);
        public void RegisterType(Type t, Func<object> constructor) => _resolvers[t] = constructor;
        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => RegisterType(typeof(TInterface), () => constructor());
    }

    public class ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
    {
        public List<Type> ServiceTypes { get; } = serviceTypes;
        public Type ImplementationType { get; } = implementationType;
    }

    /// <summary>Convention registration: CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton().</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly) =>
            assembly.DefinedTypes.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any()).Select(t => t.AsType());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith) =>
            types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                if (!pair.ServiceTypes.Any())
                    continue;
                var implementationType = pair.ImplementationType;
                var lazy = MvxIoCProvider.Once(() => Mvx.IoCProvider.IoCConstruct(implementationType));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.IoCProvider.RegisterType(serviceType, lazy);
            }
        }
    }
}
