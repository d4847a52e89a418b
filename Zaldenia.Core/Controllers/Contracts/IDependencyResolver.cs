/*
 * Contract for a dependency container: types are registered as singletons, by instance or factory,
 * or by type-to-type mapping or factory, then queried with CanResolve, Resolve or TryResolve, each
 * offered in a Type-based and a generic form.
 */
using System;

namespace Zaldenia.Core.Controllers.Contracts
{
    public interface IDependencyResolver
    {
        bool CanResolve<T>() where T : class;

        bool CanResolve(Type type);

        object Resolve(Type type);

        T Resolve<T>() where T : class;

        /// <summary>
        /// TryResolve reports success through its bool result and hands the instance back through
        /// the out parameter.
        /// </summary>
        bool TryResolve(Type type, out object resolved);

        bool TryResolve<T>(out T resolved) where T : class;

        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        void RegisterSingleton(Type tInterface, object theObject);

        void RegisterType(Type tFrom, Type tTo);

        void RegisterType(Type t, Func<object> constructor);

        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;

        void SetCoreAssembly(System.Reflection.Assembly coreAssembly);
    }
}
