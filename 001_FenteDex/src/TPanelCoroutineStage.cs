/// <summary>
/// Eleven integer constants running from 0 to 1000 in steps of 100, Stage0 through Stage9 and then
/// StageEnd; they hold no state or logic.
/// </summary>
public class TPanelCoroutineStage
{
    public const int Stage0 = 0;
    public const int Stage1 = 100;
    public const int Stage2 = 200;
    public const int Stage3 = 300;
    public const int Stage4 = 400;
    public const int Stage5 = 500;
    public const int Stage6 = 600;
    public const int Stage7 = 700;
    public const int Stage8 = 800;
    public const int Stage9 = 900;
    public const int StageEnd = 1000;
};
