/*
 * Tracks whether the app is in the background and notifies listeners when that changes. The
 * constructor publishes the newest instance in the static Instance field. Entering the background
 * sets the flag, raises OnEnteredBackground and then closes each navigation stack entry whose type
 * has a DialogAttribute with CanCloseOnBackground set. Entering the foreground clears the flag and
 * raises OnEnteredForeground.
 */
using System;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.Controllers
{
    public abstract class AppBaseController : IAppControllerService
    {
        /// <summary>
        /// Each constructor call overwrites this, so it points at the most recently created
        /// controller.
        /// </summary>
        public static AppBaseController Instance;
        public bool IsInBackground { get; protected set; }
        public event EventHandler<EventArgs> OnEnteredForeground;
        public event EventHandler<EventArgs> OnEnteredBackground;

        protected AppBaseController()
        {
            Instance = this;
        }

        public virtual void OnEnterBackground()
        {
            IsInBackground = true;
            OnEnteredBackground?.Invoke(this, EventArgs.Empty);

            var service = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
            // ToArray copies the matching entries first, so closing them does not change the
            // sequence being iterated.
            var dialogList = (from i in service.Stack where i.GetType().GetCustomAttribute<DialogAttribute>() != null && i.GetType().GetCustomAttribute<DialogAttribute>().CanCloseOnBackground select i).ToArray();
            foreach (var item in dialogList)
            {
                service.Close(item);
            }
        }

        public virtual void OnEnterForeground()
        {
            IsInBackground = false;
            OnEnteredForeground?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnApplicationStart() { }
        public virtual void OnApplicationClose() { }
    }
}
