/*
 * Wraps an MAccount as a configurable list item whose user name and password read and write the
 * wrapped model directly. Deleting it asks its parent, which must be a LoginInfo or the cast
 * throws, to remove it before the base delete runs.
 */
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;


namespace BELLETO.ViewModel.Main
{
    public class Account : ConfigControl
    {
        private readonly MAccount _accountItem;
        public MAccount AccountItem
        {
            get { return _accountItem; }
        }

        public Account()
        {
            _accountItem = new MAccount();
        }

        public Account(MAccount mAccount)
        {
            _accountItem = mAccount;
        }

        public string UserName
        {
            get { return _accountItem.UserName; }
            set { _accountItem.UserName = value; }
        }

        public string UserPassword
        {
            get { return _accountItem.UserPassword; }
            set { _accountItem.UserPassword = value; }
        }

        public override string ToString()
        {
            // The user name doubles as the item's display text.
            return UserName;
        }

        protected override void ExDelCommand()
        {
            ((LoginInfo)ParentObject).DeleteAccount(this);
            base.ExDelCommand();
        }
    }


}
