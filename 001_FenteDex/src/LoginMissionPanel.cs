/*
 * Daily login reward page of the award window. Its rewards are committed by the login mission
 * manager; showing the page only refreshes the manager's data.
 */
using UnityEngine;

internal class LoginMissionPanel : MissionPanel
{
    public override void OnShow()
    {
        LoginMissionManager.GetInstance().Load();
    }
}
