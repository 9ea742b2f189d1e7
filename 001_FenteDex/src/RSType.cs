/*
 * Tells text entries from image entries, numbered from zero.
 */
using UnityEngine;

#region 杂七杂八的枚举结构定义

public enum RSType
{
    RSType_Text = 0x00,
    RSType_Image,
}
#endregion
