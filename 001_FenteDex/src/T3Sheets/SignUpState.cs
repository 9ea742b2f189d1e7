/*
 * Sign-up (daily sign-in) state that SignUpManager.GetState returns as an int.
 */
namespace T3Sheets
{
    public enum SignUpState
    {
        SignUp_InPlace = 0,
    }
}
