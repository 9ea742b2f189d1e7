/*
 * Fills a read-only view of another character's equipment and stats from the data held in
 * GameClient's otherchar. Awake binds three buttons, adds a UIOtherCharItem component to each
 * equipment slot node it finds and blanks every stat label. OnShow then runs in a fixed order:
 * character generation from the sheet, InitList to take otherchar's parallel item lists,
 * FlushHanding and FlushEquip to draw the two held items and the equipment slots, the battle
 * score, and ShowPropeties for the text fields. OnClose clears the slots, the labels and
 * otherchar, and hides the two side windows this panel can open.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using GalsaTix;
using System.Text;
using Common;
using System;
using T3Sheets;
using T3MsgHandle;
public class UIOtherCharacterAttributePanel : GameUIPanelBase
{
    private UILabel[] mRichLabelCharacteristics = null; //五大属性

    private UILabel[] mRichlabelScores = null; //成长属性

    /// <summary>
    /// Fifteen slots are allocated, but only fourteen names exist, so slot 14 stays null. Slots 0
    /// and 2 share one label, and so do slots 1 and 3.
    /// </summary>
    private UILabel[] mRichlabelBattleProperties = null;


    private UILabel mUserName;
    private UILabel mUserLvlLabel;
    private UILabel mRoleIDLabel;
    private UILabel mRoleNameLabel;
    private UILabel mDesignationLabel;
    private UILabel mSerialNumber;
    private UILabel mExpLabel;
    private ExUIRichLabel mBattleScoreLabel;


    private GameObject mWindow;
    private StringBuilder mSB = new StringBuilder();

    static public string[] NameUIEquip_Lab_Characteristics = new string[]{ "l3","l4","l5","l6","l7"};
    static public string[] NameUIEquip_Lab_Scores = new string[]{ "l10","l11","l14"};
    /// <summary>
    /// Indices 0 and 2 both name l1, and 1 and 3 both name l2. ShowPropeties writes two values into
    /// each of those labels, one on each side of a dash.
    /// </summary>
    static public string[] NameUIEquip_Lab_BattleProp = new string[]{"l1","l2","l1","l2","l7","l8","l5","l6","l9","l10","l3","l4","l11","l12"};
    static public string[] NameUIEquip_Lab_Force_SpecialProperty = new string[]{ "NULL","NULL","NULL","NULL","NULL","NULL","NULL","NULL","l2","l3","l5",
                                                                                 "l1","l4","l7","l8","l6"};
    static public string[] NameUIEquip_Lab_FendForce_SpecialProperty = new string[]{ "NULL","NULL","NULL","NULL","NULL","NULL","NULL","NULL","l10","l11","l13",
                                                                                    "l9","l12","l15","l16","l14"};
    //装备的道具名
    private UIOtherCharItem[] itemEquipts = null;   
	private UIOtherCharItem[] handleEquipts = null;
    /// <summary>
    /// Parallel lists taken by reference from otherchar in InitList. Entry i of every list
    /// describes the same inventory item, so all five need the same count for the flush loops to
    /// index them safely.
    /// </summary>
    public List<uint> inventoryId;
    public List<uint> refSlot;
    public List<uint> itemSheetId;
    public List<uint> slot;
    public List<uint> vitalizeLevel;
    /// <summary>
    /// Full paths of the two held-item slots; the array index is the refSlot value that
    /// FlushHanding matches.
    /// </summary>
    static public string[] NameUIEquip_Item_Handle = new string[]{
        "lv1/equip/t1/it1","lv1/equip/t1/it8"
    };
    /// <summary>
    /// Equipment slot names appended to lv1/equip/, indexed by the refSlot value that FlushEquip
    /// matches. Only the t1 and t3 entries (indices 1, 5 to 9, 13 to 15, 18 and 19 to 22) are slot
    /// paths; the others are placeholder names.
    /// </summary>
    static public string[] NameUIEquip_Item_Equip = new string[]{ 
                                                                  "Headdress_NULL",
																  "t1/it6",
                                                                  "Face_NULL",
                                                                  "Earl_NUL",
                                                                  "Earr_NUL",
																  "t1/it2",
																  "t1/it7",
                                                                  "t1/it3",
																  "t1/it9",
                                                                  "t1/it10",
                                                                  "Hands_NUL",
                                                                  "Handr_NUL",
																  "Handl_NUL",                
                                                                  "t1/it4",
																  "t1/it5",
																  "t1/it12",
                                                                  "Anklel_NUL",
                                                                  "Ankler_NUL",
																  "t1/it11",
																  "t3/it3",
                                                                  "t3/it4",
																  "t3/it1",
																  "t3/it2",
    };


	void Awake()
	{
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_9);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        GameObject closeButton = ObjectCommon.GetChild(mWindow, "lv0/bquit");
        if (closeButton != null)
        {
            UIEventListener handler = UIEventListener.Get(closeButton);
            handler.onClick = this.OnClickCloseButton;
        }

        // The same local is reused for buttons b2 and b3. They open the special property window
        // and request gem data for the shown character.
        closeButton = ObjectCommon.GetChild(mWindow, "b2");
        if (closeButton != null)
        {
            UIEventListener handler = UIEventListener.Get(closeButton);
            handler.onClick = this.OnSpecialPropertyClick;
        }

        closeButton = ObjectCommon.GetChild(mWindow, "b3");
        if(closeButton != null)
        {
            UIEventListener handler = UIEventListener.Get(closeButton);
            handler.onClick = this.OnGemClick;
        }

        //控件初始化
        itemEquipts = new UIOtherCharItem[23];
        handleEquipts = new UIOtherCharItem[2];
        //左右手武器
        GameObject goPre = null;
        GameObject go = null;

        uint i; 
        // A held-item slot gets a UIOtherCharItem only if both its node and its b1 child exist;
        // otherwise its entry stays null.
        for (i = 0; i < (uint)handleEquipts.Length; ++i)
        {
            goPre = ObjectCommon.GetChild(mWindow, NameUIEquip_Item_Handle[i]);
            if (goPre != null)
            {
                go = ObjectCommon.GetChild(goPre, "b1");
                if (go != null)
                {
                    handleEquipts[i] = goPre.AddComponent<UIOtherCharItem>();
                    handleEquipts[i].SetClickDelegate(go);

                    GameObject icon = ObjectCommon.GetChild(goPre, "ss3");
                    if (icon != null)
                    {
                        handleEquipts[i].spirteIcon = icon.GetComponent<UISlicedSprite>();
                    }

                    handleEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(goPre, "ss4");

                    handleEquipts[i].labelItemLevel = ObjectCommon.GetChildComponent<UILabel>(goPre, "llv");
                    handleEquipts[i].labelQhLevel = ObjectCommon.GetChildComponent<UILabel>(goPre, "lqh");
                    if (handleEquipts[i].qualityIcon != null )
                    {
                        // The quality frame is moved to the item icon's x and y, given a z one
                        // unit below its own previous z, and scaled to 86 by 86.
                        Transform trans = handleEquipts[i].qualityIcon.transform;
                        Vector3 newPos = handleEquipts[i].spirteIcon.transform.localPosition;
                        newPos.z = trans.localPosition.z - 1.0f;
                        trans.localPosition = newPos;
                        trans.localScale = new Vector3(86, 86, 1.0f);
                        
                    }
                }
            }
        }

        //防具、饰品
        for (i = 0; i < (uint)itemEquipts.Length; ++i)
        {
            mSB.Length = 0;
            // For example, index 1 builds lv1/equip/t1/it6.
            mSB.AppendFormat("lv1/equip/{0}", NameUIEquip_Item_Equip[i]);
            goPre = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if (goPre != null)
            {
                go = ObjectCommon.GetChild(goPre, "b1");
                // Unlike the held slots, the component is added without requiring a b1 child, so
                // go can be null when it is handed to SetClickDelegate.
                itemEquipts[i] = goPre.AddComponent<UIOtherCharItem>();
                if (itemEquipts[i] != null)
                {
                    itemEquipts[i].SetClickDelegate(go);

                    GameObject icon = ObjectCommon.GetChild(goPre, "ss3");
                    itemEquipts[i].spirteIcon = icon.GetComponent<UISlicedSprite>();

                    itemEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(goPre, "ss4");

                    itemEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(goPre, "ss4");

                    itemEquipts[i].labelItemLevel = ObjectCommon.GetChildComponent<UILabel>(goPre, "llv");
                    itemEquipts[i].labelQhLevel = ObjectCommon.GetChildComponent<UILabel>(goPre, "lqh");
                    if (itemEquipts[i].qualityIcon != null)
                    {
                        Transform trans = itemEquipts[i].qualityIcon.transform;
                        Vector3 newPos = itemEquipts[i].spirteIcon.transform.localPosition;
                        // Same placement as the held slots, but the quality frame goes five units
                        // below its previous z instead of one.
                        newPos.z = trans.localPosition.z - 5.0f;
                        trans.localPosition = newPos;
                        trans.localScale = new Vector3(86, 86, 1.0f);
                    }
                }
            }
        }

        
        
        //五大属性
        mRichLabelCharacteristics = new UILabel[5];
        for (i = 0; i < (uint)mRichLabelCharacteristics.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at1/{0}",NameUIEquip_Lab_Characteristics[i]);
            mRichLabelCharacteristics[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, mSB.ToString());
            if (mRichLabelCharacteristics[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
            }
            else 
            {
                mRichLabelCharacteristics[i].text = string.Empty;
            }
        }

       


        //成长属性
        mRichlabelScores = new UILabel[3];
        for (i = 0; i < (uint)mRichlabelScores.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at1/{0}", NameUIEquip_Lab_Scores[i]);
            mRichlabelScores[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, mSB.ToString());
            if (mRichlabelScores[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
            }
            else
            {
                mRichlabelScores[i].text = string.Empty;
            }
        }



        //战斗属性
        mRichlabelBattleProperties = new UILabel[15];
        // The two bounds stop the loop at the name count of 14, which leaves the fifteenth slot
        // null.
        for (i = 0; i < (uint)mRichlabelBattleProperties.Length && i < (uint)NameUIEquip_Lab_BattleProp.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at2/{0}",NameUIEquip_Lab_BattleProp[i]);
            mRichlabelBattleProperties[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, mSB.ToString());
            if (mRichlabelBattleProperties[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
            }
            else
            {
                mRichlabelBattleProperties[i].text = string.Empty;
            }
        }

        //基础属性
		mUserName = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l1");
		// The base text labels are blanked one by one; the role id label is looked up but not
		// blanked here.
		if (mUserName != null)
		{
			mUserName.text = string.Empty;
		}
		mUserLvlLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l15");
		if (mUserLvlLabel != null)
		{
			mUserLvlLabel.text = string.Empty;
		}

        mRoleIDLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l16");
        mRoleNameLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l2");
		if (mRoleNameLabel != null)
		{
			mRoleNameLabel.text = string.Empty;
		}
		mDesignationLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l8");
		if (mDesignationLabel != null)
		{
			mDesignationLabel.text = string.Empty;
		}
		mExpLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/at1/l13");
		if (mExpLabel != null)
		{
			mExpLabel.text = string.Empty;
		}

		mBattleScoreLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv1/equip/t2/rl1");
		if (mBattleScoreLabel != null)
		{
			mBattleScoreLabel.text = string.Empty;
		}
	}

    /// <summary>
    /// The order matters: InitList must run before the two flush calls, because they read the lists
    /// it assigns.
    /// </summary>
    public override void OnShow()
    {
        CreateNewPlayerEntity(GameClient.GetInstance().otherchar);

        //初始化
        InitList();

        //装备
        FlushHanding();
        FlushEquip();

        //战斗力
        BattleScore();

        //属性
        ShowPropeties();
    }
    /// <summary>
    /// Writes otherchar's name, level, role, id and stats into the labels found in Awake. Apart
    /// from the try around the battle entries, nothing here is null-checked, so those labels must
    /// exist.
    /// </summary>
    public void ShowPropeties()
    {
        mUserName.text = GameClient.GetInstance().otherchar.charName;
        mUserLvlLabel.text = GameClient.GetInstance().otherchar.level.ToString();
        // Role types 1, 2 and 3 each pick a localized string by key. Any other value leaves the
        // role label as it was, which is empty after Awake or Clear.
        if (GameClient.GetInstance().otherchar.roleType == 1)
        {
            mRoleNameLabel.text = StringManagerParser.instance().GetStaticStringVal("WuSheng");
        }
        if (GameClient.GetInstance().otherchar.roleType == 2)
        {
            mRoleNameLabel.text = StringManagerParser.instance().GetStaticStringVal("XianYi");
        }
        if (GameClient.GetInstance().otherchar.roleType == 3)
        {
            mRoleNameLabel.text = StringManagerParser.instance().GetStaticStringVal("WuLing");
        }
        // Only the bits above the low 24 of charId are shown; for example, 0x05000123 shows 5.
        mRoleIDLabel.text=(GameClient.GetInstance().otherchar.charId >> 24).ToString();
        // Experience is not read from otherchar; a fixed dash string is shown instead.
        mExpLabel.text = "----";



        for ( int i = 0 ;  i < 5 ; ++ i )
        {
            mRichLabelCharacteristics[i].text = GameClient.GetInstance().otherchar.characteristics[i].ToString();
        }

        for (int i = 0; i <2 ; ++i)
        {
            mRichlabelScores[i].text=GameClient.GetInstance().otherchar.characterScores[i].ToString();
        }


        // Covers the 14 named battle labels. The try around each index means a failing entry is
        // logged with its index while the remaining ones are still written.
        for (int i = 0; i < 14; ++i )
        {
            try
            {
                // Indices 0 and 1 fill the part after the dash. The text up to and including the
                // first dash is kept and the value is appended, so with characterBattlePro[0] = 30
                // an empty label becomes - and then -30.
                if (i == 0 || i == 1)
                {
                    int indexd1 = 0;
                    if (mRichlabelBattleProperties[i].text.Length == 0)
                    {
                        mRichlabelBattleProperties[i].text = "-";
                        indexd1 = 0; 
                    }
                    else
                    {
                        indexd1 = mRichlabelBattleProperties[i].text.IndexOf('-');
                    }
                  
                    mRichlabelBattleProperties[i].text = mRichlabelBattleProperties[i].text.Substring(0, indexd1 + 1);
                    mRichlabelBattleProperties[i].text = mRichlabelBattleProperties[i].text.Insert(indexd1 + 1, GameClient.GetInstance().otherchar.characterBattlePro[i].ToString());
                }
                else if (i == 2 || i == 3)
                {
                    int indexd1 = 0;
                    if (mRichlabelBattleProperties[i].text.Length == 0)
                    {
                        mRichlabelBattleProperties[i].text = "-";
                        indexd1 = 0;
                    }
                    else
                    {
                        indexd1 = mRichlabelBattleProperties[i].text.IndexOf('-');
                    }

                    mRichlabelBattleProperties[i].text = mRichlabelBattleProperties[i].text.Substring(indexd1);
                    mRichlabelBattleProperties[i].text = mRichlabelBattleProperties[i].text.Insert(0, GameClient.GetInstance().otherchar.characterBattlePro[i].ToString());
                }
                else
                {
                    // Every other index shows its value alone in its own label.
                    mRichlabelBattleProperties[i].text = GameClient.GetInstance().otherchar.characterBattlePro[i].ToString();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.Message);
                Debug.LogWarning("########type = " + i.ToString());
            }
        }
    }
    /// <summary>
    /// Drops the panel's references only; the components and button handlers added in Awake are
    /// left in place.
    /// </summary>
    public override void OnRemove()
    {
		mRichLabelCharacteristics = null;
		mRichlabelScores = null;
		mRichlabelBattleProperties = null;
		mUserName = null;
		mUserLvlLabel = null;
		mRoleIDLabel = null;
		mRoleNameLabel = null;
		mDesignationLabel = null;
		mSerialNumber = null;
		mExpLabel = null;

		mWindow = null;
        itemEquipts = null;
        handleEquipts = null;

        inventoryId = null;
        refSlot = null;
        itemSheetId = null;
        slot = null;
        vitalizeLevel = null;
    

    }
    /// <summary>
    /// Blanks the slots and labels, then clears otherchar's data, then hides the element and gem
    /// windows that this panel's buttons open.
    /// </summary>
    public override void OnClose()
    {
        Clear();
        GameClient.GetInstance().otherchar.clear();
        GameUIManager.instance.ShowWindow("PEI_ElementInformation", false);
        GameUIManager.instance.ShowWindow("PGe_GemOthers", false);
    }
    void OnClickCloseButton(GameObject go)
    {
        // The close button hides the character information window by name.
        GameUIManager.instance.ShowWindow("PCI_CharacterInformation", false);
    }
    void OnSpecialPropertyClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PEI_ElementInformation", true);
    }
    
    void BattleScore()
    {
        // The score is a long and is written as plain digits; nothing is shown if the rich label
        // was not found.
        long powerNumber = GameClient.GetInstance().otherchar.battleScore;
        if (mBattleScoreLabel != null)
        {
            mBattleScoreLabel.text = powerNumber.ToString();
        }
    }
    /// <summary>
    /// Returns false only when otherChar is null. A sheet id with no CharacterSheet still returns
    /// true, without generating the character.
    /// </summary>
    bool CreateNewPlayerEntity(OtherCharManager otherChar)
    {
        if ( otherChar == null )
        {
            return false;
        }

        uint sheetId = otherChar.sheetId;
        CharacterSheet mainPlayerSheet = (SheetManager.GetInstance().GetSheetByID(sheetId) as CharacterSheet);
        if (mainPlayerSheet != null)
        {
            otherChar.OnCharacterGenerate(mainPlayerSheet);
        }
        return true;
    }


    private void InitList()
    {
        // These assign references rather than copies, so any change made later to the same List
        // objects shows through these fields.
        inventoryId = GameClient.GetInstance().otherchar.inventoryId;
        refSlot = GameClient.GetInstance().otherchar.refSlot;
        itemSheetId = GameClient.GetInstance().otherchar.itemSheetId;
        slot = GameClient.GetInstance().otherchar.slot;
        vitalizeLevel = GameClient.GetInstance().otherchar.vitalizeLevel;
    }
    /// <summary>
    /// For each of the two held slots, clears the slot and then scans every inventory entry; an
    /// entry with inventoryId 0 and refSlot equal to the slot index is drawn there. If several
    /// entries match, later ones overwrite the earlier ones' icon, level and slot binding, and an
    /// entry with no item sheet is skipped.
    /// </summary>
    void FlushHanding()
    {

        for (int j = 0; j < NameUIEquip_Item_Handle.Length; ++j)
        {
            handleEquipts[j].ClearItem();
            handleEquipts[j].Clear();
            //绘制位置,扫描物品袋，根据索引位置对应指定绘制的位置

            for (int i = 0; i < inventoryId.Count; ++i)
            {
                //类型判断
                if (inventoryId[i] == 0 && refSlot[i] == j)
                {
                    ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(itemSheetId[i]);
                    if (sheet == null)
                    {
                        continue;
                    }

                    //等级 + 强化
                    if (handleEquipts[j].labelItemLevel != null)
                    {
                        // The shown level is the sheet's userMinLevel, for example LV.40, not a
                        // level stored on the item.
                        handleEquipts[j].labelItemLevel.text = string.Format("LV.{0}", sheet.userMinLevel);
                    }

                    if (handleEquipts[j].labelQhLevel != null)
                    {
                        // A zero strengthen level writes nothing, so the label keeps its existing
                        // text; a level of 3 shows +3.
                        if (vitalizeLevel[i] != 0)
                        {
                            handleEquipts[j].labelQhLevel.text = string.Format("+{0}", vitalizeLevel[i]);
                        }
                    }
                    //刷新右键事件
                    handleEquipts[j].SetItemSlot(GameClient.GetInstance().otherchar.charId, slot[i]);
                    //图标
                    handleEquipts[j].FlushItemIcon(sheet.m_Atlas, sheet.m_Icon, false);

                    //品级
                    handleEquipts[j].FlushQualityIcon("icon_ui",
                                                      handleEquipts[j].GetQualityIconName(sheet.ItemClass), false);
                }
            }

        }
    }
    /// <summary>
    /// Works like FlushHanding, but matches entries with inventoryId 2 and compares refSlot against
    /// the equipment index, so an entry with refSlot 5 is drawn in t1/it2.
    /// </summary>
    void FlushEquip()
    {
        for (int j = 0; j < NameUIEquip_Item_Equip.Length; ++j )
        {
            //调整(1,5,6,7,8,9,13,14,15,18)
            if (j == 1 || j == 5 || j == 6 || j == 8 || j == 9 || j == 15 || j == 18 || j == 13 || j == 14 || j == 7 || (j >= 19 && j <= 22))
            {
                itemEquipts[j].ClearItem();
                itemEquipts[j].Clear();
            }
            //绘制位置,扫描物品袋，根据索引位置对应指定绘制的位置
            for (int i =0 ; i < inventoryId.Count;++i )
            {
                //类型判断
                if(inventoryId[i] == 2 && refSlot[i] == j)
                {
                    ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(itemSheetId[i]);
                    if (sheet == null)
                    {
                        continue;
                    }

                    //等级 + 强化
                    if (itemEquipts[j].labelItemLevel != null)
                    {
                        itemEquipts[j].labelItemLevel.text = string.Format("LV.{0}", sheet.userMinLevel);
                    }

                    if (itemEquipts[j].labelQhLevel != null)
                    {
                        if (vitalizeLevel[i] != 0)
                        {
                            itemEquipts[j].labelQhLevel.text = string.Format("+{0}", vitalizeLevel[i]);
                        }
                    }
                    //刷新右键事件
                    itemEquipts[j].SetItemSlot(GameClient.GetInstance().otherchar.charId, slot[i]);
                    //图标
                    itemEquipts[j].FlushItemIcon(sheet.m_Atlas, sheet.m_Icon, false);

                    //品级
                    itemEquipts[j].FlushQualityIcon("icon_ui",
                                                      itemEquipts[j].GetQualityIconName(sheet.ItemClass), false);
                }
            }
      

        }
    }

    /// <summary>
    /// Blanks both held slots, the ten t1 equipment slots and the text of every stat and base
    /// label, checking each label for null first.
    /// </summary>
    void Clear()
    {
        //左右手武器
        for (int j = 0; j < NameUIEquip_Item_Handle.Length; ++j)
        {
            handleEquipts[j].ClearItem();
            handleEquipts[j].Clear();
        }
        //防具、饰品
        for (int j = 0; j < NameUIEquip_Item_Equip.Length; ++j)
        {
            if (j == 1 || j == 5 || j == 6 || j == 8 || j == 9 || j == 15 || j == 18 || j == 13 || j == 14 || j == 7)
            {
                itemEquipts[j].ClearItem();
                itemEquipts[j].Clear();
            }
        }

        //五大属性
        for (int j = 0; j < mRichLabelCharacteristics.Length; ++j)
        {
            if (mRichLabelCharacteristics[j] != null)
            {
                mRichLabelCharacteristics[j].text = string.Empty;
            }
        }
        //成长属性
        for (int j = 0; j < mRichlabelScores.Length; ++j)
        {
            if (mRichlabelScores[j] != null)
            {
                mRichlabelScores[j].text = string.Empty;
            }
        }

        //战斗属性
        for (int j = 0; j < mRichlabelBattleProperties.Length; ++j)
        {
            if (mRichlabelBattleProperties[j] != null)
            {
                mRichlabelBattleProperties[j].text = string.Empty;
            }
        }

            //基础属性
		if (mUserName != null)
		{
			mUserName.text = string.Empty;
		}
		if (mUserLvlLabel != null)
		{
			mUserLvlLabel.text = string.Empty;
		}
		if (mRoleNameLabel != null)
		{
			mRoleNameLabel.text = string.Empty;
		}
		if (mDesignationLabel != null)
		{
			mDesignationLabel.text = string.Empty;
		}
		if (mSerialNumber != null)
		{
			mSerialNumber .text = string.Empty;
		}
		if (mExpLabel != null)
		{
			mExpLabel.text = string.Empty;
		}
    }

    //宝石属性
    void OnGemClick(GameObject go)
    {
        // Asks for the shown character's gem data, keyed by otherchar's charId.
        MsgGem.SendOBOtherGem(GameClient.GetInstance().otherchar.charId);
    }
}
