/*
 * Head portrait of a player by role (or race, which uses the same numbers) and sex: the sprite
 * "head_{role}_{sex}" in the atlas HeadAtlas, for example head_1_0 for a male WuSheng. Unknown
 * roles or sexes give the default portrait.
 */
using FenteDex;
using Common;

public class PlayerHeadIconConf : Singleton<PlayerHeadIconConf>
{
    public const string HeadAtlas = "icon_head";
    public const string DefaultIcon = "head_1_0";

    public void GetIcon(ERole role, ESex sex, out string atlas, out string icon)
    {
        atlas = HeadAtlas;
        int r = (int)role;
        int s = (int)sex;
        if (r < (int)ERole.WuSheng || r > (int)ERole.WuLing || s < (int)ESex.Male || s > (int)ESex.Female)
        {
            icon = DefaultIcon;
            return;
        }
        icon = string.Format("head_{0}_{1}", r, s);
    }

    public void GetIcon(ERace race, ESex sex, out string atlas, out string icon)
    {
        GetIcon((ERole)(int)race, sex, out atlas, out icon);
    }
}
