/*
 * Flags for device permissions, combined with |; WriteExternalStorage shares WriteFiles' bit, so
 * both names test the same grant.
 */
using System;

namespace Zaldenia.Core
{
    [Flags]
    public enum PermissionType
    {
        None = 0,
        Camera = 1,
        WriteFiles = 2,
        WriteExternalStorage = WriteFiles,
        ReadFiles = 4,
        Photos = 8,
        Location = 16,
        Contacts = 32,
        System = 64,
        Notifications = 128
    }
}
