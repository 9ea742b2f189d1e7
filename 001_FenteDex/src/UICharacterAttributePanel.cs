/*
 * Displays the player's attributes, scores, experience, battle score and equipped items in a
 * character panel, and keeps them current from game events. Awake looks up every label and
 * equipment slot under the window once, wires the buttons and registers the event handlers. OnShow
 * fills the labels from the user entity and starts a coroutine that binds the slot widgets to
 * inventory indices over several frames, then builds the avatar preview. Event handlers then
 * rewrite single labels as values change. OnClose detaches the slots and drops the preview, and
 * OnRemove unregisters every handler that Awake registered and clears the cached labels.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections;
using FenteDex;

/// <summary>
/// UICharacterAttributePanel is used to display the attributes of the user
/// </summary>
public class UICharacterAttributePanel : GameUIPanelBase
{
    /// <summary>
    /// Indexed by the integer value of Common.CharacteristicsType, so the order of
    /// NameUIEquip_Lab_Characteristics must follow that enum.
    /// </summary>
    private UILabel[] mRichLabelCharacteristics;
    /// <summary>
    /// Indexed by the integer value of Common.ScoresType. Slot 2 is also written by
    /// OnEnergyChanged, so whichever writes last is what the label shows.
    /// </summary>
    private UILabel[] mRichlabelScores;
    /// <summary>
    /// Indexed by the integer value of Common.BattlePropertyType. Entries whose label was not found
    /// stay null, and UpdateBattlePropertiesLabel checks for that before writing.
    /// </summary>
    private UILabel[] mRichlabelBattleProperties;
    //Player name
    private UILabel mUserName;
    //Player level
    private UILabel mUserLvlLabel;
    //role id
    private UILabel mRoleIDLabel;
    /// <summary>
    /// Shows the value read from the user entity in InitUIValues and from the GEZhenQiChanged
    /// event.
    /// </summary>
    private UILabel mLabZhenQi;

    /// <summary>
    /// Shows the localized role name looked up in OnGetPlayerName.
    /// </summary>
    private UILabel mRoleNameLabel;
    private UILabel mDesignationLabel;
    /// <summary>
    /// Shows "current/max" experience, rebuilt by UpdateExpValue from the two cached fields below.
    /// </summary>
    private UILabel mExpLabel;
    //cur-exp / max-exp
    private Int64 mMaxExp;
    /// <summary>
    /// Cached so that either experience event can rebuild the full text, because each event carries
    /// only one of the two numbers.
    /// </summary>
    private Int64 mCurExp;

    /// <summary>
    /// Shows the battle score as plain text, set in OnBattleScoreChanged.
    /// </summary>
    private ExUIRichLabel mBattleScoreLabel;

    //root object
    private GameObject mWindow;

    //inventory equipment slot
    private EquipUIItem[] itemEquipts;
    //inventory hand slot
    private EquipUIItem[] handleEquipts;

    //display user avatar image
    private UISlicedSprite mAvatarSprite;

    /// <summary>
    /// Shared scratch builder for child paths and label text. Every use sets Length to 0 first, so
    /// nothing is left over from the previous call.
    /// </summary>
    private StringBuilder mSB = new StringBuilder();

    /// <summary>
    /// name of labels used to display user attributes
    /// </summary>
    public static string[] NameUIEquip_Lab_Characteristics = new string[] { "l3", "l4", "l5", "l6", "l7" };

    /// <summary>
    /// Three label names whose array order must match Common.ScoresType.
    /// </summary>
    public static string[] NameUIEquip_Lab_Scores = new string[] { "l10", "l11", "l9" };

    /// <summary>
    /// Fourteen names, looked up under "lv1/at2/". "l1" and "l2" appear twice, so indices 0 and 2,
    /// and indices 1 and 3, resolve to the same label object and write into one text.
    /// </summary>
    public static string[] NameUIEquip_Lab_BattleProp = new string[] 
                                                      { 
                                                          "l1", "l2",  
                                                          "l1", "l2", "l7", "l8",
                                                          "l5", "l6", "l9", "l10",
                                                          "l3", "l4", "l11", "l12"
                                                      };

    /// <summary>
    /// Entries are looked up by child name in the same way as the other tables; "NULL" marks
    /// positions that have no label.
    /// </summary>
    public static string[] NameUIEquip_Lab_Force_SpecialProperty = new string[]          //physical force 
                                                                 {
                                                                     "NULL", "NULL", 
                                                                     "NULL", "NULL", "NULL", "NULL",
                                                                     "NULL", "NULL",
                                                                     "l2",  "l3", 
                                                                     "l5", "l1", "l4",         
                                                                     "l7", "l8", "l6"
                                                                 };

    public static string[] NameUIEquip_Lab_FendForce_SpecialProperty = new string[]        //magic force 
                                                                     {
                                                                         "NULL", "NULL", 
                                                                         "NULL", "NULL", "NULL", "NULL",
                                                                         "NULL", "NULL",
                                                                         "l10",  "l11", 
                                                                         "l13", "l9", "l12",         
                                                                         "l15", "l16", "l14"};

    /// <summary>
    /// Full paths of the two hand slots. The index in this table is cast to SLOTTYPE.THandSlot in
    /// Awake.
    /// </summary>
    public static string[] NameUIEquip_Item_Handle = new string[] 
                                                   {"lv1/equip/t1/it1", "lv1/equip/t1/it8"}; 

    /// <summary>
    /// Twenty-three equipment slot paths, each placed after "lv1/equip/". The index is cast to
    /// SLOTTYPE.TSlotEquipment, so the order must follow that enum. Names with no matching child
    /// leave their slot null.
    /// </summary>
    public static string[] NameUIEquip_Item_Equip = new string[] 
                                                  {
                                                      "Headdress_NULL","t1/it6","Face_NULL","Earl_NUL","Earr_NUL",
                                                      "t1/it2","t1/it7","t1/it3", "t1/it9","t1/it10","Hands_NUL","Handr_NUL", "Handl_NUL",
                                                      "t1/it4","t1/it5","t1/it12","Anklel_NUL","Ankler_NUL","t1/it11",
                                                      "t3/it3", "t3/it4","t3/it1","t3/it2"
                                                  };

    #region Mono
    /// <summary>
    /// Same as MonoBehaviour.Awake.
    /// </summary>
    void Awake()
    {
        // Puts the panel on UI layer level 1 before any children are looked up.
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        // Every later lookup is relative to this window object, so it must be found before the
        // buttons, slots and labels.
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        GameObject closeBtn = ObjectCommon.GetChild(mWindow, "lv0/bquit");
        if (closeBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(closeBtn);
            listener.onClick = OnClickCloseButton;
        }

        // The VIP button uses ExUIButton's own click callback rather than UIEventListener, so its
        // handler takes no GameObject argument.
        ExUIButton vipBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b3");
        if(vipBtn != null)
        {
            vipBtn.OnButtonClick = OnVipClick;
        }

        GameObject specialPropertyBtn = ObjectCommon.GetChild(mWindow, "b2");
        if (specialPropertyBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(specialPropertyBtn);
            listener.onClick = OnSpecialPropertyClick;
        }

        GameObject gemBtn = ObjectCommon.GetChild(mWindow, "b1");
        if (gemBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(gemBtn);
            listener.onClick = OnGemClick;
        }

        // Adds a sprite to the avatar child and registers it with AvatarManager under
        // "playerAvatar". CreateCharacterPreview later passes this same sprite back to
        // AvatarManager.
        mAvatarSprite = mWindow.AddChildComponent<UISlicedSprite>("lv1/equip/Renwuguadian");
        Singleton<AvatarManager>.GetInstance().AddUserAvatarSprite(mAvatarSprite, "playerAvatar");

        //===============================================
        itemEquipts = new EquipUIItem[23];
        // Array sizes match the loop limits below: 2 hand slots and 23 equipment slots.
        handleEquipts = new EquipUIItem[2];

        GameObject itemObj = null, clickObj = null;
        // The bound takes the smaller of 2 and the table length, so a shorter table never reads
        // past its end.
        for (int i = 0; i < 2 && i < NameUIEquip_Item_Handle.Length; ++i)
        {
            itemObj = mWindow.GetChild(NameUIEquip_Item_Handle[i]);
            if (itemObj != null)
            {
                // A hand slot is only created when its "b1" click child exists; otherwise the
                // entry stays null and every later loop skips it.
                clickObj = itemObj.GetChild("b1");
                if (clickObj != null)
                {
                    handleEquipts[i] = itemObj.AddComponent<EquipUIItem>();
                    handleEquipts[i].SetClickDelegate(clickObj);
                    // Casts the loop index to THandSlot and converts it to the shared item-slot
                    // type, so slot 0 is the first hand slot.
                    handleEquipts[i].slot = SLOTTYPE.TItemSlot.GetValidSlotType((SLOTTYPE.THandSlot)i);

                    GameObject itemIconObj = (itemObj.GetChild("ss3"));
                    if (itemIconObj != null)
                    {
                        handleEquipts[i].spirteIcon = itemIconObj.GetComponent<UISlicedSprite>();
                    }

                    handleEquipts[i].qualityIcon = itemObj.GetChildComponent<UISlicedSprite>("ss4");
                    handleEquipts[i].labelItemLevel = itemObj.GetChildComponent<UILabel>("llv");

                    // Moves the quality frame "ss4" to the icon's x and y, one unit lower in z
                    // than the frame's previous z, and fixes its scale at 86 by 86. The icon and
                    // frame therefore line up, with the frame drawn in a separate depth from its
                    // old one.
                    if (handleEquipts[i].qualityIcon != null)
                    {
                        Transform tr = handleEquipts[i].qualityIcon.transform;
                        //adjust the position of ss4
                        Vector3 newPos = handleEquipts[i].spirteIcon.transform.localPosition;
                        newPos.z = tr.localPosition.z - 1.0f;
                        tr.localPosition = newPos;
                        tr.localScale = new Vector3(86f, 86f, 1f);
                    }

                    itemIconObj = itemObj.GetChild("lqh");
                    if (itemIconObj != null)
                    {
                        handleEquipts[i].labelQhLevel = itemIconObj.GetComponent<UILabel>();
                    }
                    itemIconObj = itemObj.GetChild("lzb");
                    if (itemIconObj != null)
                    {
                        handleEquipts[i].labelEqLevel = itemIconObj.GetComponent<UILabel>();
                    }
                    // Redraws the slot right away. It has no inventory index yet; CoroutineShow
                    // assigns one later.
                    handleEquipts[i].ForceFlushItem();
                }
            }
        }

        // Same setup as the hand slots, except that the path gets the "lv1/equip/" prefix here and
        // the component is added even when "b1" is missing.
        for (int i = 0; i < 23 && i < NameUIEquip_Item_Equip.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/equip/{0}", NameUIEquip_Item_Equip[i]);
            itemObj = mWindow.GetChild(mSB.ToString());
            if (itemObj != null)
            {
                clickObj = itemObj.GetChild("b1");
                itemEquipts[i] = itemObj.AddComponent<EquipUIItem>();
                if (itemEquipts[i] != null)
                {
                    itemEquipts[i].SetClickDelegate(clickObj);
                    // Slot i corresponds to TSlotEquipment value i, which is why
                    // NameUIEquip_Item_Equip has to be ordered by that enum.
                    itemEquipts[i].slot = SLOTTYPE.TItemSlot.GetValidSlotType((SLOTTYPE.TSlotEquipment)i);

                    GameObject item = itemObj.GetChild("ss3");
                    itemEquipts[i].spirteIcon = item.GetComponent<UISlicedSprite>();

                    itemEquipts[i].qualityIcon = itemObj.GetChildComponent<UISlicedSprite>("ss4");
                    itemEquipts[i].labelItemLevel = itemObj.GetChildComponent<UILabel>("llv");

                    if (itemEquipts[i].qualityIcon != null)
                    {

                        Transform trans = itemEquipts[i].qualityIcon.transform;
                        //adjust the position of ss4
                        Vector3 newPos = itemEquipts[i].spirteIcon.transform.localPosition;
                        newPos.z = trans.localPosition.z - 1.0f;
                        trans.localPosition = newPos;
                        trans.localScale = new Vector3(86f, 86f, 1f);
                    }
                    GameObject goItem = itemObj.GetChild("lqh");
                    if (goItem != null)
                    {
                        itemEquipts[i].labelQhLevel = goItem.GetComponent<UILabel>();
                    }
                    goItem = itemObj.GetChild("lzb");
                    if (goItem != null)
                    {
                        itemEquipts[i].labelEqLevel = goItem.GetComponent<UILabel>();
                    }

                    itemEquipts[i].ForceFlushItem();
                }
            }
        }
        //===============================================

        mRichLabelCharacteristics = new UILabel[5];
        // Each label is cleared so the panel shows nothing until real values arrive. A missing
        // label is logged and left null.
        for (int i = 0; i < 5 && i < NameUIEquip_Lab_Characteristics.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at1/{0}", NameUIEquip_Lab_Characteristics[i]);
            mRichLabelCharacteristics[i] = mWindow.GetChildComponent<UILabel>(mSB.ToString());
            if (mRichLabelCharacteristics[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
                continue;
            }
            mRichLabelCharacteristics[i].text = string.Empty;
        }

        mRichlabelScores = new UILabel[3];
        for (int i = 0; i < 3 && i < NameUIEquip_Lab_Scores.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at1/{0}", NameUIEquip_Lab_Scores[i]);
            mRichlabelScores[i] = mWindow.GetChildComponent<UILabel>(mSB.ToString());
            if (mRichlabelScores[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
                continue;
            }
            mRichlabelScores[i].text = string.Empty;
        }

        mRichlabelBattleProperties = new UILabel[15];
        // The table has 14 names, so the loop stops at 14 and index 14 of the 15-entry array stays
        // null. The cleared empty text is also the starting state that the min/max range logic in
        // UpdateBattlePropertiesLabel depends on.
        for (int i = 0; i < 15 && i < NameUIEquip_Lab_BattleProp.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at2/{0}", NameUIEquip_Lab_BattleProp[i]);
            mRichlabelBattleProperties[i] = mWindow.GetChildComponent<UILabel>(mSB.ToString());
            if (mRichlabelBattleProperties[i] == null)
            {
                Debug.LogWarning("##########label is null : " + mSB.ToString());
                continue;
            }
            mRichlabelBattleProperties[i].text = string.Empty;
        }

        mUserName = mWindow.GetChildComponent<UILabel>("lv1/at1/l1");
        if (mUserName != null)
        {
            mUserName.text = string.Empty;
        }

        mUserLvlLabel = mWindow.GetChildComponent<UILabel>("lv1/at1/l15");
        if (mUserLvlLabel != null)
        {
            mUserLvlLabel.text = string.Empty;
        }

        // Unlike the other labels, this one is not cleared here; OnShow fills it from the selected
        // character summary.
        mRoleIDLabel = mWindow.GetChildComponent<UILabel>("lv1/at1/l16");

        mLabZhenQi = mWindow.GetChildComponent<UILabel>("lv1/at1/l12");
        if (mLabZhenQi != null)
        {
            mLabZhenQi.text = string.Empty;
        }

        mRoleNameLabel = mWindow.GetChildComponent<UILabel>("lv1/at1/l2");
        if (mRoleNameLabel != null)
        {
            mRoleNameLabel.text = string.Empty;
        }

        mDesignationLabel = mWindow.GetChildComponent<UILabel>("lv1/at1/l8");
        if (mDesignationLabel != null)
        {
            mDesignationLabel.text = string.Empty;
        }

        mExpLabel = mWindow.GetChildComponent<UILabel>("lv1/at1/l13");
        if (mExpLabel != null)
        {
            mExpLabel.text = string.Empty;
        }

        // The battle score is a rich label under the equipment area, not under the attribute
        // group.
        mBattleScoreLabel = mWindow.GetChildComponent<ExUIRichLabel>("lv1/equip/t2/rl1");
        if(mBattleScoreLabel != null)
        {
            mBattleScoreLabel.text = string.Empty;
        }


        //register all events concerned with
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GECharacteristicChanged, UpdateCharacteristics);
        // Each handler registered here has a matching RemoveProcessFunction in OnRemove. Adding
        // one without the other would leave the event manager calling into a removed panel.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEBattlePropertyChanged, UpdateBattleProperties);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEZhenQiChanged, OnZhenQiChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEExpChanged, OnExpChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEMaxExpChanged, OnMaxExpChanged);

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEEnergyChanged, OnEnergyChanged);

        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);

        // If the user entity does not exist yet, setup is deferred until the GEUserCreated event.
        // Otherwise it runs immediately, because that event has already passed.
        if (Singleton<EntityManager>.GetInstance().GetUserEntity() == null)
        {
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUserCreated, OnUserReady);
        }
        else
        {
            //this branch only performed when character attribute panel is created late than login handle( this branch almost is unnecessary)
            OnUserReady(null);
            OnEnergyChanged(null);
        }
    }

    /// <summary>
    /// Fills the characteristic, battle-property and ZhenQi labels in one pass from the user
    /// entity's managers. Called from OnShow so the labels are correct even if change events
    /// arrived while the panel was hidden.
    /// </summary>
    private void InitUIValues()
    {
        // Looks up the entity with id 0 and casts it, rather than calling GetUserEntity as the
        // other methods do. If the cast fails, the method does nothing.
        UserEntity user = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        if (user != null)
        {
            CharacteristicsManager characteristicsManager = user.GetCharacteristicsManager();

            // Walks the enum values 0 to 4 by casting the loop index, so it assumes
            // CharacteristicsType has exactly these five consecutive values.
            for (int i = 0; i < 5; ++i)
            {
                UpdateCharacteristicsLabel(characteristicsManager.GetCharacteristic((Common.CharacteristicsType)i));
            }


            BattlePropertyManager battlePropertyManager = user.GetBattlePropertyManager();
            // Walks the BattlePropertyType values 0 to 14. For the min/max pairs, the label ends
            // up as "min-max" whichever half is written first.
            for (int i = 0; i < 15; ++i)
            {
                UpdateBattlePropertiesLabel(battlePropertyManager.GetUserBattleProperty((Common.BattlePropertyType)i));
            }

            Int64 zhenQi = user.GetZhenQiValue();
            if (mLabZhenQi != null)
            {
                mLabZhenQi.text = zhenQi.ToString();
            }
        }
    }

    /// <summary>
    /// Handles GEUserCreated, or is called directly from Awake. It subscribes to score changes on
    /// the user entity, which OnRemove undoes, then fills the three score labels and the energy
    /// label.
    /// </summary>
    private void OnUserReady(ClientEvent eve)
    {
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user != null)
        {
            user.RegisterUserScoresChanged(OnUpdateScores);

            //update units(label) with zero value
            for (int i = 0; i < 3; ++i)
            {
                UpdateScoresLabel((Common.ScoresType)i);
            }
        }

        OnEnergyChanged(null);
    }

    /// <summary>
    /// Reads current and max for one score type and writes it into that type's label. HP and MP are
    /// shown as "cur/max", AP only as cur. A negative current value is shown as 0, and nothing is
    /// written while max is 0 or below. For example, HP cur -5 and max 200 gives "0/200".
    /// </summary>
    private void UpdateScoresLabel( Common.ScoresType type )
    {
        Int32 cur = 0, max = 0;
        UserEntity ue = Singleton<EntityManager>.GetInstance().GetUserEntity();
        // Returns early before setup or after OnRemove has nulled the label array.
        if (ue == null || ue.GetScoresManager() == null || mRichlabelScores == null)
        {
            return;
        }

        // Any exception from the score lookups is logged and swallowed, so one bad score cannot
        // break the event callback that called this method.
        try
        {
            switch (type)
            {
                case Common.ScoresType.HP:
                    cur = ue.GetScoresManager().GetScore(Common.ScoresType.HP).GetScoresInfo().Current;
                    max = ue.GetScoresManager().GetScore(Common.ScoresType.HP).GetScoresInfo().Max;
                    if (mRichlabelScores[(int)type] != null && max > 0)
                    {
                        if (cur < 0)
                        {
                            cur = 0;
                        }
                        mRichlabelScores[(int)type].text = string.Format("{0}/{1}", cur, max);
                    }
                    break;
                case Common.ScoresType.MP://Magic Point
                    cur = ue.GetScoresManager().GetScore(Common.ScoresType.MP).GetScoresInfo().Current;
                    max = ue.GetScoresManager().GetScore(Common.ScoresType.MP).GetScoresInfo().Max;
                    if (mRichlabelScores[(int)type] != null && max > 0)
                    {
                        if (cur < 0)
                        {
                            cur = 0;
                        }
                        mRichlabelScores[(int)type].text = string.Format("{0}/{1}", cur, max);
                    }
                    break;
                case Common.ScoresType.AP:
                    cur = ue.GetScoresManager().GetScore(Common.ScoresType.AP).GetScoresInfo().Current;
                    max = ue.GetScoresManager().GetScore(Common.ScoresType.AP).GetScoresInfo().Max;
                    if (mRichlabelScores[(int)type] != null && max > 0)
                    {
                        if (cur < 0)
                        {
                            cur = 0;
                        }
                        mRichlabelScores[(int)type].text = cur.ToString();
                    }
                    break;
                default:
                    break;
                }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.ToString());
        }
    }

    /// <summary>
    /// Writes the user's energy into score label slot 2. That is the same label UpdateScoresLabel
    /// uses for the score type whose value is 2, so the later of the two writes wins.
    /// </summary>
    private void OnEnergyChanged(ClientEvent eve)
    {
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user == null)
        {
            return;
        }

        if (mRichlabelScores[2] != null)
            mRichlabelScores[2].text = user.GetEnergy().ToString();
    }

    /// <summary>
    /// Writes the characteristic's value into the label at the index given by its type. Null input
    /// is ignored.
    /// </summary>
    private void UpdateCharacteristicsLabel( Characteristic characteristic )
    {
        if (characteristic != null)
        {
            mRichLabelCharacteristics[(int)characteristic.type].text = characteristic.value.ToString();
        }
    }

    /// <summary>
    /// Most properties replace the label text with their value. The min and max properties instead
    /// edit one text of the form "min-max", keeping the other half around the '-'.
    /// </summary>
    private void UpdateBattlePropertiesLabel( BattleProperty battleProperty )
    {
        try
        {
            if (battleProperty != null && mRichlabelBattleProperties[(int)battleProperty.type] != null)
            {
                // The max half keeps everything up to and including '-' and appends the value. For
                // example, "" becomes "-" (index 0), and then "-50" for max 50. Later, "30-50"
                // with max 60 gives index 2, then "30-", then "30-60".
                if (battleProperty.type == Common.BattlePropertyType.PhyMax || battleProperty.type == Common.BattlePropertyType.MagMax)
                {
                    Int32 index = 0;
                    // The check is on an empty string, which is the state Awake leaves the label
                    // in. A non-empty text without '-' gives index -1, which drops the old text
                    // entirely.
                    if (mRichlabelBattleProperties[(int)battleProperty.type].text.Length == 0)
                    {
                        mRichlabelBattleProperties[(int)battleProperty.type].text = "-";
                        index = 0;
                    }
                    else
                    {
                        index = mRichlabelBattleProperties[(int)battleProperty.type].text.IndexOf('-');
                    }

                    mRichlabelBattleProperties[(int)battleProperty.type].text =
                        mRichlabelBattleProperties[(int)battleProperty.type].text.Substring(0, index + 1);
                    mRichlabelBattleProperties[(int)battleProperty.type].text =
                        mRichlabelBattleProperties[(int)battleProperty.type].text.Insert(index + 1, battleProperty.value.ToString());
                }
                else if ( battleProperty.type == Common.BattlePropertyType.PhyMin || battleProperty.type == Common.BattlePropertyType.MagMin )
                {
                    Int32 index = 0;
                    if( mRichlabelBattleProperties[(int)battleProperty.type].text.Length == 0 )
                    {
                        mRichlabelBattleProperties[(int)battleProperty.type].text = "-";
                        index = 0;
                    }
                    else
                    {
                        index = mRichlabelBattleProperties[(int)battleProperty.type].text.IndexOf('-');
                    }
                    
                    mRichlabelBattleProperties[(int)battleProperty.type].text =
                        mRichlabelBattleProperties[(int)battleProperty.type].text.Substring(index);
                    mRichlabelBattleProperties[(int)battleProperty.type].text =
                        mRichlabelBattleProperties[(int)battleProperty.type].text.Insert(0, battleProperty.value.ToString());
                }
                else
                {
                    mRichlabelBattleProperties[(int)battleProperty.type].text = battleProperty.value.ToString();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
            if (battleProperty != null)
            {
                Debug.LogWarning("########battleProperty.type = " + battleProperty.type.ToString());
            }
        }
    }

    /// <summary>
    /// Rebuilds "current/max" from the cached fields. For example, 1200 and 5000 give "1200/5000".
    /// </summary>
    private void UpdateExpValue()
    {
        if (mExpLabel != null)
        {
            mSB.Length = 0;
            mSB.AppendFormat("{0}/{1}", mCurExp, mMaxExp);
            mExpLabel.text = mSB.ToString();
        }
    }

    /// <summary>
    /// Spreads the binding of slot widgets across frames. Yielding a plain value such as 1 makes
    /// Unity resume the coroutine on the next frame.
    /// </summary>
    private IEnumerator CoroutineShow()
    {
        // StartCoroutine runs the body up to this first yield straight away, so the label updates
        // later in OnShow happen before any slot is bound.
        yield return 1;

        for (int i = 0, cnt = itemEquipts.Length; i < cnt; i++)
        {
            if (itemEquipts[i] != null)
            {
                // Binds widget i to index i of the equipment inventory, then redraws it with that
                // item.
                itemEquipts[i].ChangeIndex(Common.TInventory.Equipment, i);
                itemEquipts[i].ForceFlushItem();
            }

            // Pauses after indices 0, 4, 8, 12, 16 and 20, so the 23 equipment slots are redrawn
            // over six frames.
            if ((i % 4) == 0)
            {
                yield return 1;
            }
        }

        // The two hand slots are bound in one frame, to indices 0 and 1 of the handling inventory.
        for (int i = 0, cnt = handleEquipts.Length; i < cnt; i++)
        {
            if (handleEquipts[i] != null)
            {
                handleEquipts[i].ChangeIndex(Common.TInventory.Handling, i);
                handleEquipts[i].ForceFlushItem();
            }
        }

        yield return 1;

        // The avatar is initialized only after every slot is bound, and the preview is created
        // from the sprite registered in Awake.
        AvatarManager am = Singleton<AvatarManager>.GetInstance();
        am.InitAvatar();

        //重新创建对应人物预览
        CreateCharacterPreview();

        yield return 1;
    }
    
    /// <summary>
    /// Same as GameUIPanelBase.OnShow
    /// </summary>
    public override void OnShow()
    {
        // Starts the slot and avatar work as a coroutine, then fills the text labels in the same
        // call.
        StartCoroutine(CoroutineShow());

        OnBattleScoreChanged(null);

        OnGetPlayerName();

        UserEntity ue = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (ue != null)
        {
            if( mUserLvlLabel != null)
            {
                mUserLvlLabel.text = ue.GetLevelValue().ToString();
            }
        }

        if(mRoleIDLabel != null)
        {
            // The role ID comes from the character selected in the game client, not from the user
            // entity.
            CharSummary cs = Singleton<GameClient>.GetInstance().GetSelectChar();

            if (cs != null)
            {
                mRoleIDLabel.text = cs.RoleID.ToString();
            }
        }

        // Runs last, so characteristic, battle and ZhenQi labels reflect the user entity's current
        // values.
        InitUIValues();
    }

    /// <summary>
    /// Same as GameUIPanelBase.OnClose
    /// </summary>
    public override void OnClose()
    {
        // Resets every bound slot to the default inventory index, detaching it from the inventory
        // until the next OnShow binds it again.
        for (int i = 0; i < 2 && i < NameUIEquip_Item_Handle.Length; ++i)
        {
            if (handleEquipts != null && handleEquipts.Length > i && handleEquipts[i] != null)
            {
                handleEquipts[i].ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
            }
        }
        for (int i = 0; i < 23 && i < NameUIEquip_Item_Equip.Length; ++i)
        {
            if (itemEquipts != null && itemEquipts.Length > i && itemEquipts[i] != null)
            {
                itemEquipts[i].ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
            }
        }

        // Removes the user object that the preview created in CoroutineShow.
        Singleton<AvatarManager>.GetInstance().RemoveUserGameObject();
    }

    private void OnClickCloseButton(GameObject go)
    {
        // Closing this panel also hides "PEm_Element", the window the special-property button
        // opens.
        GameUIManager.instance.ShowWindow("PAT_attribute", false, null);
        GameUIManager.instance.ShowWindow("PEm_Element", false, null);
    }

    private void OnVipClick()
    {
        GameUIManager.instance.ShowWindow("PVP_Vip", true, null);
    }

    private void OnSpecialPropertyClick(GameObject go)
    {
        // Opens the element window through a GEShowWindow event that carries its name, instead of
        // calling ShowWindow directly like the other buttons. If no event can be created, nothing
        // happens.
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(Common.GameEventID.GEShowWindow);
            eve.AddParameter<string>("PEm_Element");

            RealSingleton<ClientEventManager>.Instance.PushEvent(eve);
        }
    }

    private void OnGemClick(GameObject go)
    {
        // Opens the gem window only when it is not already visible, so repeated clicks do not show
        // it again.
        if(!GameUIManager.instance.IsPanelVisible("PGe_GemSelf"))
        {
            GameUIManager.instance.ShowWindow("PGe_GemSelf", true, null);
        }
    }

    /// <summary>
    /// Same as GameUIPanelBase.OnRemove
    /// </summary>
    public override void OnRemove()
    {
        // Removes the handlers registered in Awake. Each pair must use the same event ID and
        // method as its AddProcessFunction call.
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GECharacteristicChanged, UpdateCharacteristics);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEBattlePropertyChanged, UpdateBattleProperties);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEZhenQiChanged, OnZhenQiChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEExpChanged, OnExpChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEMaxExpChanged, OnMaxExpChanged);

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEEnergyChanged, OnEnergyChanged);

        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);

        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        // Removed unconditionally, because Awake adds this handler only when the user entity is
        // missing, and the remove has to cover both cases.
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUserCreated, OnUserReady);
        if (user != null)
        {
            user.UnRegisterUserScoresChanged(OnUpdateScores);
        }

        // Clears the cached label references. Score updates arriving after this return early
        // through the null check in UpdateScoresLabel.
        mRichLabelCharacteristics = null;
        mRichlabelScores = null;
        mRichlabelBattleProperties = null;
        mUserName = null;
        mUserLvlLabel = null;
        mLabZhenQi = null;
        mRoleNameLabel = null;
        mDesignationLabel = null;
        mExpLabel = null;

        if(mAvatarSprite != null)
        {
            // Clears the atlas on the avatar sprite before the reference is dropped.
            mAvatarSprite.atlas = null;
            mAvatarSprite = null;
        }
    }
    #endregion

    /// <summary>
    /// Fills the name, the role name and both experience values from the user entity, then rebuilds
    /// the experience text. Does nothing while the user entity is missing.
    /// </summary>
    private void OnGetPlayerName()
    {
        UserEntity ue = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (ue == null)
        {
            return;
        }

        if (mUserName != null)
        {
            mUserName.text = ue.GetShortName();
        }

        if (mRoleNameLabel != null)
        {
            // The role name is a localized string looked up with the role value's ToString() as
            // the key.
            mRoleNameLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(ue.mPlayerRole.ToString());
        }

        // Seeds the cached experience values that the experience events later update one at a
        // time.
        mMaxExp = ue.GetMaxExpValue();
        mCurExp = ue.GetExpValue();
        UpdateExpValue();
    }

    //eve[0]:new Int64 value
    private void OnZhenQiChanged(ClientEvent eve)
    {
        Int64 zhenqi = 0;
        // Parameter 0 of the event is the new value as Int64.
        eve.GetParameter<Int64>(ref zhenqi, 0);
        if (mLabZhenQi != null)
        {
            mLabZhenQi.text = zhenqi.ToString();
        }
    }

    /// <summary>
    /// Handles GECharacteristicChanged, where parameter 0 is the changed characteristic. It takes
    /// the same path as InitUIValues.
    /// </summary>
    private void UpdateCharacteristics( ClientEvent eve )
    {
        // eve[0]: Characteristic <Struct>
        Characteristic c = eve.GetParameter<Characteristic>(0);
        UpdateCharacteristicsLabel(c);
    }

    /// <summary>
    /// Callback registered on the user entity in OnUserReady. It redraws only the score type that
    /// changed.
    /// </summary>
    public void OnUpdateScores( ScoresInfo scoresInfo )
    {
        UpdateScoresLabel(scoresInfo.type);
    }

    //update units(label) according to the message
    private void UpdateBattleProperties( ClientEvent eve )
    {
        // eve.[0] :BattleProperty
        BattleProperty bp = eve.GetParameter<BattleProperty>(0);
        UpdateBattlePropertiesLabel(bp);
    }

    private void OnExpChanged( ClientEvent eve )
    {
        // eve[0]: Int64
        eve.GetParameter<System.Int64>(ref mCurExp, 0);
        UpdateExpValue();
    }

    private void OnMaxExpChanged( ClientEvent eve )
    {
        // eve[0] : Int64
        eve.GetParameter<System.Int64>(ref mMaxExp, 0);
        UpdateExpValue();
    }

    /// <summary>
    /// Handles GEBattleScoreChanged and is also called from OnShow with a null event. The event
    /// itself is ignored, and the score is read from the user entity.
    /// </summary>
    private void OnBattleScoreChanged(ClientEvent eve)
    {
        UserEntity ue = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (ue == null)
        {
            return;
        }

        if(mBattleScoreLabel != null)
        {
            mBattleScoreLabel.text = ue.GetBattleScore().ToString();
        }
    }

    /// <summary>
    /// set sprites with fighting value
    /// </summary>
    /// <param name="score"></param>
    private void SetNumSprite(Int64 score)
    {
        UISlicedSprite numSprite = null;

        if (score <= 0)
        {
            for (int index = 1; index <= 7; index++)
            {
                mSB.Length = 0;
                mSB.AppendFormat("lv1/equip/t2/ss{0}", index);
                numSprite = mWindow.GetChildComponent<UISlicedSprite>(mSB.ToString());
                if (numSprite != null)
                {
                    if (index > 1)
                    {
                        numSprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        numSprite.gameObject.SetActive(true);
                        numSprite.spriteName = "0";
                    }
                }  
            }

            return;
        }

        //calculate the number of sprites which should be actived
        Int32 spriteCount = 0;
        // Counts the decimal digits by repeated division. For example, 3052 goes to 305, 30, 3 and
        // then 0, giving a count of 4.
        for (long t = score; t > 0; t /= 10)
        {
            spriteCount++;
        }

        if (spriteCount > 7)
        {
            Debug.LogWarning("@@@@BattleScore too long!!!");
            return;
        }

        //start from the lowest digit
        for (int index = 7; index >= 1; index--)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/equip/t2/ss{0}", index);
            numSprite = mWindow.GetChildComponent<UISlicedSprite>(mSB.ToString());
            if (numSprite != null)
            {
                if (index > spriteCount)
                {
                    numSprite.gameObject.SetActive(false);
                }
                else
                {
                    numSprite.gameObject.SetActive(true);
                    numSprite.spriteName = (score % 10).ToString();
                    score /= 10;
                }
            }
        }
    }
    /// <summary>
    /// 场景中创建出对应的model
    /// </summary>
    private void CreateCharacterPreview()
    {       
        // Asks AvatarManager to draw the user's model preview into the sprite registered in Awake.
        // OnClose removes it through RemoveUserGameObject.
        Singleton<AvatarManager>.GetInstance().CreateUserAvatarPreview(mAvatarSprite);
    }
}
