using System;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;

namespace Zaldenia.Core.Commands
{
    /// <summary>Asks the device for a permission and hands the granted permissions, the argument and the request to the callback.</summary>
    public class RequestPermissionCommand<T> : ZaldeniaCommand
    {
        public RequestPermissionCommand(PermissionType permissionType, T argument, Action<PermissionType, object, RequestPermissionEventArgs> callback) : base(null)
        {
            // No can-execute predicate is set, so every Execute sends a new request.
            _Execute = p =>
            {
                var args = new RequestPermissionEventArgs { PermissionTypes = permissionType };
                // The callback receives the permissions reported back by the interaction service,
                // not the requested ones, plus the argument and these args.
                args.Callback = granted => callback(granted, argument, args);
                Modules.DependencyResolver.Resolve<IInteractionsService>().RequestPermission(argument, args);
            };
        }
    }
}
