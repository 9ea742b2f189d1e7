/// <summary>
/// Treats the instance whose g_index equals g_mainIndex as the main client; every other index
/// counts as a robot.
/// </summary>
class Global
{
    public const int c_maxClientNb = 1;
    
    public static int g_index = 0;
    public static int g_mainIndex = 0;
    public static bool g_isBotControling = false;
    public static int g_clientCount = c_maxClientNb;

    public static bool IsMainClient()
    {
        return g_mainIndex == g_index;
    }

    public static bool IsRobot()
    {
        return g_mainIndex != g_index;
    }
}
