/*
 * Loads a module's view types once MvvmCross has a views container registered. TryLoad polls for
 * the container every 50 ms for up to 5 seconds and returns false on timeout. Otherwise it
 * registers views from the module's own assembly while holding a lock.
 */
using Zaldenia.Core.Common;
using MvvmCross;
using MvvmCross.Views;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Zaldenia.Core.Module
{
    public abstract class BaseModule<TViewType> : BaseModule
    {
        /// <summary>
        /// Because this is static in a generic class, there is one gate per TViewType: loads for
        /// the same view type run one at a time, while different view types do not block each
        /// other.
        /// </summary>
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        protected Assembly ModuleAssembly
        {
            get
            {
                // Uses the runtime type's assembly, so a derived module in another assembly loads
                // its own views.
                return this.GetType().Assembly;
            }
        }

        protected IMvxViewsContainer MvxViewsContainer
        {
            get
            {
                if (Mvx.IoCProvider.CanResolve<IMvxViewsContainer>())
                {
                    return Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
                }
                else
                {
                    // Returns null instead of throwing, so TryLoad can keep polling.
                    return null;
                }
            }
        }

        public override async Task<bool> TryLoad(Assembly coreAssembly, Controllers.Contracts.IDependencyResolver dependencyResolver)
        {
            var timeoutTask = Task.Delay(5000);

            while (MvxViewsContainer == null && !timeoutTask.IsCompleted)
            {
                await Task.Delay(50);
            }

            // The timeout is checked first, so once 5 seconds have passed the method returns false
            // even if the container appeared during the last poll.
            if (timeoutTask.IsCompleted)
            {
                return false;
            }

            await Gate.WaitAsync();
            try
            {
                Utils.LoadViewAssemblies<TViewType>(ModuleAssembly);
            }
            finally
            {
                Gate.Release();
            }

            return true;
        }

        public override Task<bool> TryUnload()
        {
            return Task.FromResult(true);
        }
    }
}
