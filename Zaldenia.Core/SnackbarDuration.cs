/*
 * How long a snackbar stays; Short is 0, the unset default.
 */
namespace Zaldenia.Core
{
    public enum SnackbarDuration
    {
        Short = 0,
        Long = 1,
        Indefinite = 2
    }
}
