/*
 * Story-guide windows; StoryGuideManager looks the guide up by the member's name.
 */
namespace Common
{
    public enum StoryGuideKey
    {
        zhu_ling = 0,
        xi_lian,
        jian_ding,
        lian_hua,
        he_cheng,
        ji_cheng,
        xiang_qian,
        xian_chong,
    }
}
