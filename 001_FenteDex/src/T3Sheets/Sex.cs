/*
 * Sex as the visual sheet names its mesh sets; same order as Common.ESex.
 */
namespace T3Sheets
{
    public enum Sex
    {
        male = 0,
        female = 1,
    }
}
