/*
 * Checks account names and passwords typed on the login and register screens, showing the
 * matching message when one is not acceptable. An account is 4..16 letters, digits or '_' and does
 * not start with a digit; a password is 6..16 visible ASCII characters.
 */
using Common;

namespace FenteDex
{
    public class AccountManager : Singleton<AccountManager>
    {
        public const int AccountMinLength = 4;
        public const int AccountMaxLength = 16;
        public const int PasswdMinLength = 6;
        public const int PasswdMaxLength = 16;

        public bool IsAccountValid(string account)
        {
            if (string.IsNullOrEmpty(account))
                return Fail(MsgCode.Err_AccountEmpty);
            if (account.Length > AccountMaxLength)
                return Fail(MsgCode.Err_AccountTooLong);
            if (account.Length < AccountMinLength)
                return Fail(MsgCode.Err_AccountTooShort);
            if (char.IsDigit(account[0]))
                return Fail(MsgCode.Err_AccountFirst);

            for (int i = 0; i < account.Length; ++i)
            {
                char c = account[i];
                bool ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_';
                if (!ok)
                    return Fail(MsgCode.Err_AccountInvalid);
            }
            return true;
        }

        public bool IsPasswdValid(string passwd)
        {
            if (string.IsNullOrEmpty(passwd) || passwd.Length < PasswdMinLength)
                return Fail(MsgCode.Err_PasswordTooShort);
            if (passwd.Length > PasswdMaxLength)
                return Fail(MsgCode.Err_PasswordTooLong);

            for (int i = 0; i < passwd.Length; ++i)
            {
                char c = passwd[i];
                if (c <= ' ' || c > '~')
                    return Fail(MsgCode.Err_PasswordInvalid);
            }
            return true;
        }

        private bool Fail(string msgCode)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(msgCode);
            return false;
        }
    }
}
