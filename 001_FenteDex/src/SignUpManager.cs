using UnityEngine;
using FenteDex;
using ZenraLix;

/// <summary>
/// 签到: the sign-up state is the USER ":SIGNUP_STATE" leaf (T3Sheets.SignUpState values).
/// </summary>
public class SignUpManager : FenteDex.Singleton<SignUpManager>
{
    public SignUpManager()
    {
    }

    public int GetState()
    {
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int userBranch = root.GetServerDBBranch("USER");
        if (!DBRoot.CheckBranchNode(userBranch))
        {
            return (int)T3Sheets.SignUpState.SignUp_InPlace;
        }
        return (int)root.GetValue64ByName(userBranch, ":SIGNUP_STATE");
    }
}
