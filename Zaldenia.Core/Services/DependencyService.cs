/*
 * Implements IDependencyResolver by passing each call straight to the MvvmCross IoC provider. The
 * two CanResolve methods return false when no provider exists, while every other member uses the
 * provider directly. SetCoreAssembly stores the assembly in Modules, where BaseService.GetAllTypes
 * reads it.
 */
using MvvmCross;
using Zaldenia.Core.Controllers.Contracts;

namespace Zaldenia.Core.Services;

public class DependencyService : IDependencyResolver
{
    /// <inheritdoc />
    public bool CanResolve<T>()
        where T : class
    {
        // Returns false instead of throwing when the IoC provider has not been created yet.
        return Mvx.IoCProvider?.CanResolve<T>() ?? false;
    }

    /// <inheritdoc />
    public bool CanResolve(Type type)
    {
        return Mvx.IoCProvider?.CanResolve(type) ?? false;
    }

    /// <inheritdoc />
    public void RegisterSingleton(Type tInterface,
        Func<object> theConstructor)
    {
        Mvx.IoCProvider.RegisterSingleton(tInterface, theConstructor);
    }

    /// <inheritdoc />
    public void RegisterSingleton<TInterface>(TInterface theObject)
        where TInterface : class
    {
        Mvx.IoCProvider.RegisterSingleton(theObject);
    }

    /// <inheritdoc />
    public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor)
        where TInterface : class
    {
        Mvx.IoCProvider.RegisterSingleton(theConstructor);
    }

    /// <inheritdoc />
    public void RegisterSingleton(Type tInterface,
        object theObject)
    {
        Mvx.IoCProvider.RegisterSingleton(tInterface, theObject);
    }

    /// <inheritdoc />
    public void RegisterType(Type tFrom,
        Type tTo)
    {
        // Each resolve of tFrom then builds a new tTo instead of sharing one instance.
        Mvx.IoCProvider.RegisterType(tFrom, tTo);
    }

    /// <inheritdoc />
    public void RegisterType(Type t,
        Func<object> constructor)
    {
        Mvx.IoCProvider.RegisterType(t, constructor);
    }

    /// <inheritdoc />
    public void RegisterType<TInterface>(Func<TInterface> constructor)
        where TInterface : class
    {
        Mvx.IoCProvider.RegisterType(constructor);
    }

    /// <inheritdoc />
    public object Resolve(Type type)
    {
        return Mvx.IoCProvider.Resolve(type);
    }

    /// <inheritdoc />
    public T Resolve<T>()
        where T : class
    {
        return Mvx.IoCProvider.Resolve<T>();
    }

    /// <inheritdoc />
    public bool TryResolve(Type type,
        out object resolved)
    {
        // When the call returns false, resolved may be null even though the signature does not
        // allow it, so callers must check the result first.
        return Mvx.IoCProvider.TryResolve(type, out resolved!);
    }

    /// <inheritdoc />
    public bool TryResolve<T>(out T resolved)
        where T : class
    {
        return Mvx.IoCProvider.TryResolve(out resolved!);
    }

    /// <inheritdoc />
    public void SetCoreAssembly(System.Reflection.Assembly coreAssembly)
    {
        // GetAllTypes includes this assembly's types only if it is set before that call.
        Modules.CoreAssembly = coreAssembly;
    }
}
