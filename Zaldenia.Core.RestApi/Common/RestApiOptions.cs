/*
 * Combinable bit flags, where each option holds its own bit and None is zero.
 */
namespace Zaldenia.Core.RestApi.Common;

[Flags]
public enum RestApiOptions
{
    None = 0,

    EnableCaching = 1 << 0,

    EnableStorageCaching = 1 << 1,

    FetchOfflineAndUpdate = 1 << 2,

    WaitForInternet = 1 << 3,

    ReturnOnNoInternet = 1 << 4,
}
