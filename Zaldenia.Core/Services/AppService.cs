/*
 * Relays application lifecycle events to view models. The constructor subscribes to the MvvmCross
 * lifetime service, when one is registered, and maps its Created and Destroy events to
 * OnApplicationStart and OnApplicationClose on Instance. Each lifecycle override runs the base
 * behaviour first and then sends the same call to every ILifeCycleViewModel that the navigation
 * service returns. If no navigation service is registered, only the base behaviour runs.
 */
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using MvvmCross.Core;

using Zaldenia.Core.Controllers;
using Zaldenia.Core.ViewModels.Contracts;

namespace Zaldenia.Core.Services;

[SuppressMessage("ReSharper", "AsyncVoidMethod")]
public abstract class AppService : AppBaseController
{
    /// <inheritdoc />
    protected AppService()
    {
        // The subscription is made only once, here, so IMvxLifetime must already be registered
        // when the service is built, or lifetime events never arrive.
        if (Mvx.IoCProvider.TryResolve(out IMvxLifetime? mvxLifetime))
        {
            mvxLifetime.LifetimeChanged += OnMvxLifetimeChanged;
        }
    }

    /// <inheritdoc />
    public override void OnEnterBackground()
    {
        // The base controller handles the event before any view model is notified, and the other
        // three overrides keep the same order.
        base.OnEnterBackground();

        if (Mvx.IoCProvider.TryResolve(out IZaldeniaNavigationService? navigationService))
        {
            foreach (ILifeCycleViewModel? viewModel in navigationService.GetViewModels<ILifeCycleViewModel>())
            {
                viewModel.OnEnterBackground();
            }
        }
    }

    /// <inheritdoc />
    public override void OnEnterForeground()
    {
        base.OnEnterForeground();

        if (Mvx.IoCProvider.TryResolve(out IZaldeniaNavigationService? navigationService))
        {
            foreach (ILifeCycleViewModel? viewModel in navigationService.GetViewModels<ILifeCycleViewModel>())
            {
                viewModel.OnEnterForeground();
            }
        }
    }

    /// <inheritdoc />
    public override void OnApplicationStart()
    {
        base.OnApplicationStart();

        if (Mvx.IoCProvider.TryResolve(out IZaldeniaNavigationService? navigationService))
        {
            foreach (ILifeCycleViewModel? viewModel in navigationService.GetViewModels<ILifeCycleViewModel>())
            {
                viewModel.OnApplicationStart();
            }
        }
    }

    /// <inheritdoc />
    public override void OnApplicationClose()
    {
        base.OnApplicationClose();

        if (Mvx.IoCProvider.TryResolve(out IZaldeniaNavigationService? navigationService))
        {
            foreach (ILifeCycleViewModel? viewModel in navigationService.GetViewModels<ILifeCycleViewModel>())
            {
                viewModel.OnApplicationClose();
            }
        }
    }

    private void OnMvxLifetimeChanged(object? sender,
        MvxLifetimeEventArgs e)
    {
        // The handler calls into Instance, not into this object.
        switch (e.LifetimeEvent)
        {
            // Lifetime events other than Created and Destroy are ignored.
            case MvxLifetimeEvent.Created:
                // If Instance is null, the event is dropped without error.
                Instance?.OnApplicationStart();
                break;
            case MvxLifetimeEvent.Destroy:
                Instance?.OnApplicationClose();
                break;
        }
    }
}
