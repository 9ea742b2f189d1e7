/// <summary>
/// Game state identifiers 0 to 5, with EMaxType at 6 counting them.
/// </summary>
public enum GameStateType
{
    EGameUpdate = 0,
    EGameStart = 1,
    ELogin = 2,
    EChrSelect = 3,
    ELoadScene = 4,
    EMainGame = 5,
    EMaxType = 6,
}
