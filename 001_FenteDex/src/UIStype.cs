/*
 * Enumerations for skill, item view, arrow, mission view, state stock action, NPC, item combine,
 * apply and atlas switch types, plus callback delegates for quest tab and item clicks.
 */
using UnityEngine;
using FenteDex;

public enum SkillsType
{
	Upgrade = 0,		
    EnabelStudy,
    DisabelStudy,	
    Unknow,
}
public enum ItemViewType
{
    Equiped = 0,	
    Others,	
    None,
}

internal enum ArrowDirection
{
    Up = 0,
    Left,
    Down,
    Right,
}
public enum MissionViewType
{
    AcceptMisson = 0,
    UnAcceptMisson,
    UnKnown,
}

/// <summary>
/// A quest tab click passes an unsigned key, while an item click passes a signed int key.
/// </summary>
internal delegate void OnClickQuestTab(uint key);
internal delegate void OnClickItem(int key);
#region StateStock
public enum StateStockAction
{
    Full,
    Delete,
    Append,
    Pause,
    Resume,
}
#endregion

public enum UINPCType
{
    Dialog,
}

public enum ItemCombineType
{
    EquipCombine,
    JewelCombine,
    StoneCombine,
    OtherCombine,
    UnKnown,
    /// <summary>
    /// NB_ItemCombine equals UnKnown at 4, the count of the combine types before it.
    /// </summary>
    NB_ItemCombine = UnKnown,
}

public enum ApplyState
{
    UnApply = 0,
    Processing = 1,
    Done = 2,
}

public enum AtlasSwitchType
{
    AtlasType_HightLight = 0,
    AtlasType_Darkle = 1,
    AtlasType_Gray = 2,
}
