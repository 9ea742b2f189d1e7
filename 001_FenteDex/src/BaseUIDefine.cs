using UnityEngine;
using FenteDex;
public delegate void TmUiEvent();
/// <summary>
/// UI数据基本分类
/// </summary>
public enum UiRichType
{
    /// <summary>
    /// <para />默认/无效类型，UI后台专用
    /// </summary>
    UiRichTypeNull = 0x00,

    //Maintain Text
    /// <summary>
    /// <para />1. 文本类型
    /// <para />2. "[t"
    /// <para />3. 控件友好属性界面名称"STR"
    /// </summary>
    UiRichTypeText,

    //Maintain Image
    /// <summary>
    /// <para />1. 图片，分为几种子类型，详见枚举类型ExUIRichImageTypeSet
    /// <para />2. "[i"
    /// <para />3. 控件友好属性界面名称"IMG"
    /// </summary>
    UiRichTypeImage,

    //Maintain Event
    /// <summary>
    /// <para />1. 事件内容，同UiRichTypeText
    /// <para />2. "[e"
    /// <para />3. 控件友好属性界面名称"EVT"
    /// </summary>
    UiRichTypeEvent,

    //Maintain Font
    /// <summary>
    /// <para />1. 文本类型，同UiRichTypeText
    /// <para />2. "[f"
    /// <para />3. 控件友好属性界面名称"BitmapFont"
    /// </summary>
    UiRichTypeFont,
}


public enum ExUIRichImageTypeSet
{
    ImageTypeSet_Default,
    ImageTypeSet_Backup,
    ImageTypeSet_Multiline,
}


public enum ExUIRichType
{
    ExUIRichTypeNull = 0x00,
    ExUIRichTypeText,
    ExUIRichTypeImage,
    ExUIRichTypeNewLine,
    ExUIRichTypeFont,
    ExUIRichTypeEvent,
    ExUIRichTypeStyle,
    ExUIRichTypeAlign,
    ExUIRichTypeLocation,
}
public enum ExUIAlign
{
    ExUIAlign_AtDefault = -1,
    ExUIAlign_AtLeft,
    ExUIAlign_AtCenter,
    ExUIAlign_AtRight,
    ExUIAlign_AtTop,
    ExUIAlign_AtBottom,
    ExUIAlign_AtBottomLeft,
    ExUIAlign_AtBottomRight,
    ExUIAlign_AtTopLeft,
    ExUIAlign_AtTopRight,
}
public enum ExUIRichLabelType
{
    ExUIRichLabel_Label,
    ExUIRichLabel_Edit,
}
public struct RichEvent
{
    int nEventID;
    string acParam;
    short sTagStart;
    short sTagEnd;
}
public struct RichRawInfo
{
    short sTagStart;	    //the tag start
    short sTagLength;		//the tag length
    short sValueStart;		//the Value Start
    short sValueLength;		//the Value Length

}
