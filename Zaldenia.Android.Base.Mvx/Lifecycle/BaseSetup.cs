/*
 * MvvmCross Android setup that creates the view presenter from an overridable type and handles the
 * clear-stack presentation hint. It also loads modules when the views container is created,
 * registers a custom Command binding and routes logging to Serilog on the Android log.
 */
using System;
using System.Threading.Tasks;
using Zaldenia.Android.Base.Mvx.ViewPresenters;
using Zaldenia.Core.PresentationHints;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Serilog;
using Microsoft.Extensions.Logging;
using Serilog.Extensions.Logging;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Bindings;
using MvvmCross.Binding.Bindings.Target.Construction;

namespace Zaldenia.Android.Base.Mvx.Lifecycle
{
    public class BaseSetup<TApplication> : MvxAndroidSetup<TApplication>
        where TApplication : MvxApplication, new()
    {
        /// <summary>
        /// Must name a BaseViewPresenter subclass with a constructor accepting
        /// AndroidViewAssemblies, because CreateViewPresenter creates and casts it by reflection.
        /// </summary>
        protected virtual Type ViewPresenter
            => typeof(BaseViewPresenter);

        protected override IMvxAndroidViewsContainer CreateViewsContainer(global::Android.Content.Context applicationContext)
        {
            var container = base.CreateViewsContainer(applicationContext);
            // Modules are loaded after the base container exists and before it is returned.
            LoadModules();
            return container;
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = (BaseViewPresenter)Activator.CreateInstance (ViewPresenter, AndroidViewAssemblies);
            presenter.AddPresentationHintHandler<ClearStackPresentationHint>(HandleClearStackHint);

            return presenter;
        }

        /// <summary>
        /// Only sets the application's ClearStack flag when IBaseApplication is registered, and
        /// always reports the hint as handled.
        /// </summary>
        private Task<bool> HandleClearStackHint(ClearStackPresentationHint hint)
        {
            if (MvvmCross.Mvx.IoCProvider.CanResolve<IBaseApplication>())
                MvvmCross.Mvx.IoCProvider.Resolve<IBaseApplication>().ClearStack = true;

            return Task.FromResult(true);
        }

        protected virtual void LoadModules() { }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterCustomBindingFactory<IZaldeniaCommandBinding>("Command", view => new ZaldeniaCommandBinding(view));
        }

        protected override ILoggerProvider CreateLogProvider() => new SerilogLoggerProvider();

        /// <summary>
        /// Configures the global Serilog logger at Debug level, writing to the Android log, before
        /// creating the factory that reads from it.
        /// </summary>
        protected override ILoggerFactory CreateLogFactory()
        {
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.AndroidLog()
                .CreateLogger();

            return new SerilogLoggerFactory();
        }
    }
}
