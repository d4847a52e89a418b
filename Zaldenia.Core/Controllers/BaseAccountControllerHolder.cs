/*
 * Static slot for the shared IAccountController; null until some code assigns it.
 */
using Zaldenia.Core.BL.Contracts;
using MvvmCross;

namespace Zaldenia.Core.Controllers
{
    public static class BaseAccountControllerHolder
    {
        public static IAccountController Instance;
    }
}
