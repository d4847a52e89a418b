/*
 * Keeps the signed-in account in memory. The account is loaded lazily from the first stored row of
 * the account table, and changes are written back through Save. Save and Logout each update the
 * in-memory copy, then the database, then raise OnAccountChanged, so listeners see state that has
 * already been written. The constructor registers the instance with BaseAccountControllerHolder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers.Contracts;

namespace Zaldenia.Core.Controllers
{
    public class AccountChangedEventArgs : EventArgs { }

    public abstract class BaseAccountController<Account> : BaseController, IAccountController where Account : class, IEntity, IAccount, new()
    {
        Account _CurrentAccount;
        public int I { get; private set; }
        /// <summary>
        /// Loads the account once through GetCurrentAccount and keeps the result in memory.
        /// 
        /// Any further updates to the account should be stored with Save(), otherwise this property returns an old version.
        /// </summary>
        public Account CurrentAccount
        {
            get
            {
                // While the field is null, every get reads the database again until an account is
                // found, so reading IsLoggedIn keeps querying while nobody is signed in.
                if (_CurrentAccount == null)
                {
                    GetCurrentAccount();
                }
                return _CurrentAccount;
            }
            set
            {
                _CurrentAccount = value;
            }
        }

        IAccount IAccountController.CurrentAccount { get => CurrentAccount; }

        public bool IsLoggedIn { get => CurrentAccount != null; }

        #region Events
        public event AccountChangedEventHandler OnAccountChanged;
        #endregion

        protected BaseAccountController()
        {
            // Each new controller replaces the holder's reference, so the last one constructed is
            // the one stored there.
            Controllers.BaseAccountControllerHolder.Instance = this;
        }

        /// <summary>
        /// Get the latest version of the saved account from the database.
        /// </summary>
        protected virtual void GetCurrentAccount()
        {
            try
            {
                if (HasDatabase)
                {
                    // Takes the first stored account; if the table is empty, CurrentAccount stays
                    // null.
                    CurrentAccount = Database.GetItems<Account>().FirstOrDefault();
                }
                else
                {
                    ZaldeniaCore.Log($"[BaseAccountController][GetCurrentAccount] -> No database, could not fetch account");
                }
                // Logs an empty name when no account was found.
                ZaldeniaCore.Log($"[BaseAccountController] Logged in as {_CurrentAccount?.DisplayName}");
            }
            catch (Exception e)
            {
                // Errors are reported rather than rethrown, and the cached account stays as it
                // was.
                Modules.AppCenter?.TrackError(e, null);
            }

        }

        protected void InvokeChangedEvent()
        {
            OnAccountChanged?.Invoke(this, new AccountChangedEventArgs());
        }

        public virtual Task<bool> Register(Account CurrentAccount)
        {
            // Returns false unless overridden.
            return Task.FromResult(false);
        }


        public virtual Task Logout()
        {
            // Clearing the field means the next read of CurrentAccount goes back to the database,
            // which ClearTable has just emptied.
            CurrentAccount = null;
            this.Database?.ClearTable<Account>();
            OnAccountChanged?.Invoke(this, new AccountChangedEventArgs());
            return Task.CompletedTask;
        }

        /// <summary>
        /// We assume that the current account object has all needed information and just save it,
        /// </summary>
        public async virtual Task Save()
        {
            // Saves whatever the getter returns, which may trigger a lazy load; a null result is
            // logged and skipped.
            await Save(CurrentAccount);
        }


        public Task Save(Account CurrentAccount)
        {
            // A null account is logged and ignored: nothing is stored and no event is raised.
            if (CurrentAccount == null)
            {
                ZaldeniaCore.Log("[BaseAccountController] Could not save Account, -> Null");
                return Task.CompletedTask;
            }

            // The field is updated even when there is no database, so the in-memory account
            // changes although nothing is stored.
            this.CurrentAccount = CurrentAccount;
            this.Database?.SaveItem<Account>(CurrentAccount);
            OnAccountChanged?.Invoke(this, new AccountChangedEventArgs());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both module hooks do nothing and always succeed.
        /// </summary>
        public Task<bool> TryLoad(System.Reflection.Assembly coreAssembly)
        {
            return Task.FromResult(true);
        }

        public Task<bool> TryUnload()
        {
            return Task.FromResult(true);
        }
    }
}
