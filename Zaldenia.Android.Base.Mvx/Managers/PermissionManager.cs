/*
 * Checks Android runtime permissions for an activity, requests any that are missing, and reports
 * the outcome through OnPermissionChanged. CheckPermissions or Retry starts a pass.
 * CheckAndRequestPermissions rebuilds the shared _permissions list and _declinedPermissions, then
 * either raises the event at once or calls the system request. OnRequestPermissionsResult must
 * then be forwarded from the activity with the same request code. That call updates the list and
 * raises the event again. Below API 23, every permission is reported as granted without asking.
 */
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Zaldenia.Core;
using Zaldenia.Core.Commands;
using static Zaldenia.Core.Modules;
using Zaldenia.Core.Services;

namespace Zaldenia.Android.Base.Mvx.Managers;

public class PermissionManager
{
    public enum PermissionStatus
    {
        Granted,
        Declined
    }

    public enum PermissionMessageType
    {
        None,
        Settings,
        Rationale
    }

    public class PermissionItem(string permission, PermissionStatus status, PermissionMessageType messageType)
    {
        public string Permission { get; set; } = permission;

        public PermissionStatus Status { get; set; } = status;

        public PermissionMessageType MessageType { get; set; } = messageType;
    }

    /// <summary>
    /// A null list becomes an empty one, so handlers can enumerate Permissions without a null
    /// check.
    /// </summary>
    public class PermissionArgs(List<PermissionItem> permissions = null) : EventArgs
    {
        public List<PermissionItem> Permissions = permissions ?? [];
    }

    public event EventHandler<PermissionArgs> OnPermissionChanged;

    private const int RequestPermissions = 80;
    
    private readonly Activity _activity;
    
    private List<PermissionItem> _permissions = [];
    private List<string> _declinedPermissions = [];
    
    public PermissionManager(Context context)
    {
        // The context must be an Activity, because the cast throws otherwise; both the permission
        // request and the settings screen need it.
        _activity = (Activity)context;
    }

    public PermissionStatus CheckPermission(string permission)
    {
        return ContextCompat.CheckSelfPermission(_activity, permission) != Permission.Granted
                ? PermissionStatus.Declined : PermissionStatus.Granted;
    }

    public void CheckPermissions(List<string> permissions)
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
        {
            CheckAndRequestPermissions(permissions);
        }
        else
        {
            PermissionArgs argsNeg = new(ConvertToPermissionList(permissions, PermissionStatus.Granted));
            
            // The event is raised with a null sender here and on every other raise.
            OnPermissionChanged?.Invoke(null, argsNeg);
        }
    }

    private static List<PermissionItem> ConvertToPermissionList(List<string> permissions, PermissionStatus status, PermissionMessageType message = PermissionMessageType.None)
    {
        List<PermissionItem> permissionItems = [];
        // A null list yields an empty result instead of throwing.
        permissions?.ForEach(permission =>
        {
            PermissionItem item = new(permission, status, message);
            permissionItems.Add(item);
        });

        return permissionItems;
    }

    /// <summary>
    /// Names are unique in _permissions. A new name is appended, and an existing one is overwritten
    /// only when replace is true; otherwise the first entry wins.
    /// </summary>
    private void AddToPermissions(PermissionItem item, bool replace = false)
    {
        if (!_permissions.Select(x => x.Permission).ToList().Contains(item.Permission))
        {
            _permissions.Add(item);
        }
        else if(replace)
        {
            var index = _permissions.FindIndex(x => x.Permission == item.Permission);
            _permissions[index] = item;
        }
    }

    public void Retry()
    {
        // Only the permissions declined in the last pass are requested again; this does nothing
        // when there were none.
        if (_declinedPermissions.Count > 0)
        {
            CheckAndRequestPermissions(_declinedPermissions);
        }
    }

    private static bool AutoGrantPermissions(string permission)
    {
        // Above API 30 (R), external storage read and write are reported as granted without being
        // requested.
        if (Build.VERSION.SdkInt > BuildVersionCodes.R)
        {
            if (permission == global::Android.Manifest.Permission.WriteExternalStorage || permission == global::Android.Manifest.Permission.ReadExternalStorage)
            {
                return true;
            }
        }

        return false;
    }

    public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
        // The code 80 matches the value passed to RequestPermissions, so results for other
        // requests are ignored.
        if (requestCode == RequestPermissions)
        {
            // An empty result set still raises the event, with the list left as it was before the
            // request.
            if (grantResults.Length != 0)
            {
                Dictionary<string, Permission> results = new();
                for (int i = 0; i < permissions.Length; i++)
                {
                    results.Add(permissions[i], grantResults[i]);
                }

                foreach (var pair in results)
                {
                    if (pair.Value == Permission.Granted)
                    {
                        AddToPermissions(new(pair.Key, PermissionStatus.Granted, PermissionMessageType.None), true);
                    }
                    else
                    {
                        // A denied permission is tagged Rationale when the system suggests
                        // explaining it. Otherwise it is tagged Settings, so the caller can send
                        // the user to the app settings.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, pair.Key))
                        {
                            AddToPermissions(new(pair.Key, PermissionStatus.Declined, PermissionMessageType.Rationale), true);
                        }
                        else
                        {
                            AddToPermissions(new(pair.Key, PermissionStatus.Declined, PermissionMessageType.Settings), true);
                        }
                    }
                }
            }
            
            OnPermissionChanged?.Invoke(null, new(_permissions));
        }
    }

    private void CheckAndRequestPermissions(List<string> permissions)
    {
        // An empty list returns with no event raised.
        if (permissions.Count == 0) return;
        
        // Each pass starts a fresh list, so results from an earlier pass are not carried over.
        _permissions = [];
        
        // The loop iterates a copy, so Retry can pass _declinedPermissions even though that field
        // is replaced below.
        foreach (var permission in permissions.ToArray())
        {
            if (AutoGrantPermissions(permission))
            {
                AddToPermissions(new (permission, PermissionStatus.Granted, PermissionMessageType.None));
            }
            else if (ContextCompat.CheckSelfPermission(_activity, permission) != Permission.Granted)
            {
                // Specific condition to setup write setting permission
                if (permission == global::Android.Manifest.Permission.WriteSettings && !Settings.System.CanWrite(_activity))
                {
                    var dialogService = DependencyResolver.Resolve<IDialogService>();
                    dialogService.RaiseDialog("Android_Base_SystemSettings_Title".Translate(), "Android_Base_SystemSettings_Body".Translate(), new ZaldeniaCommand(RequestWriteSettings)
                    {
                        Text = "Android_Base_SystemSettings_Button".Translate()
                    });
                }
                else
                {
                    AddToPermissions(new(permission, PermissionStatus.Declined, PermissionMessageType.None));
                }
            }
            else
            {
                AddToPermissions(new(permission, PermissionStatus.Granted, PermissionMessageType.None));
            }
        }

        _declinedPermissions = _permissions.Where(p => p.Status == PermissionStatus.Declined).Select(x => x.Permission).ToList();

        if (_declinedPermissions.Count == 0)
        {
            // No permission to request, all were granted already
            OnPermissionChanged?.Invoke(null, new(_permissions));
            return;
        }
        
        // Request permissions
        ActivityCompat.RequestPermissions(_activity, _declinedPermissions.ToArray(), RequestPermissions);
    }

    private void RequestWriteSettings(object param)
    {
        // Opens the system screen where the user can allow this package to modify system settings.
        var writeSet = new Intent("android.settings.action.MANAGE_WRITE_SETTINGS");
        writeSet.SetData(global::Android.Net.Uri.Parse("package:" + _activity.PackageName));
        writeSet.AddFlags(ActivityFlags.NewTask);
        _activity.StartActivity(writeSet);
    }
}
