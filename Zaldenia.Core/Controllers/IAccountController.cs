using System.Threading.Tasks;
namespace Zaldenia.Core.Controllers
{
    // Summary:
    //     call afterchanged event
    //
    // Parameters:
    //   sender:
    //
    //   e:
    public delegate void AccountChangedEventHandler(object sender, AccountChangedEventArgs e);

    // Summary:
    //     protoype for AccountControllers
    public interface IAccountController
    {
        // Summary:
        //     when of when account changed.
        event AccountChangedEventHandler OnAccountChanged;

        // Summary:
        //     current account
        IAccount CurrentAccount { get; }

        // Summary:
        //     indicate if user logged in
        bool IsLoggedIn { get; }

        // Summary:
        //     Save current user data
        Task Save();
    }
}
