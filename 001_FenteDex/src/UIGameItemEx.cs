/*
 * A reusable inventory row widget that binds its child widgets by name in Awake and wraps the
 * "it1" child in a GameUIItem that tracks one inventory slot. ChangeIndex points that GameUIItem
 * at a slot, hides the row when the slot is empty, refreshes the name, battle score, level, role,
 * gem property and price labels, and clears the checkbox. Checkbox and tab clicks are forwarded to
 * the public delegates. A static tab reference and two static localized strings are shared by
 * every row, so pressing one row's tab can release another row's tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;
using GalsaTix;
using ZenraLix;

public class UIGameItemEx : MonoBehaviour
{
    /// <summary>
    /// The tab most recently clicked on any row while exclusive selection is on. OnTabClicked
    /// replaces it and releases the one before it, and UnTabCurrentItem releases it without
    /// clearing the reference.
    /// </summary>
    private static ExUITab mCurrentSelectdTab = null;

    /// <summary>
    /// Format strings for the battle score label; FlushBattleScore picks one by comparing the bag
    /// item's weight with the equipped item's, and each shows the bag item's score.
    /// </summary>
    private static string mStyUpScore   = "↑{0}";
    private static string mStyDownScore = "↓{0}";
    private static string mStyEquipScore = "{0}";

    /// <summary>
    /// Localized strings loaded on first use and cached across all rows; they are fetched again
    /// while still null or empty.
    /// </summary>
    private static string mStaticShtBatScore;
    private static string mNoLimit;

    /// <summary>
    /// When true, clicking one row's tab releases whichever tab was remembered before. When false,
    /// tabs are left alone and the remembered tab is not updated.
    /// </summary>
    public static bool mTabSelectExclusive = true;

    public CommonDelegateDefines.CommonVSDelegate OnCheckBoxClickEvent;
    public CommonDelegateDefines.CommonVSDelegate OnConfirmCliekEvent;

    public void ShowInfo()
    {
        ShowItemInfo();
    }

    private void ShowItemInfo()
    {
        // The tooltip uses the slot's grid type and index together with the item, so nothing is
        // shown for an empty slot.
        if (mUIItem != null && mUIItem.GetGameItem() != null)
        {
            UIInventoryIndex idx = mUIItem.GetInvInfo();
            UIBagTooltipManager.GetInstance().ShowTooltip(mUIItem.GetGameItem(), idx.gridtype, idx.index, null);
        }
    }

    private void OnTabClicked(GameObject go)
    {
        if (mTab != null && mTabSelectExclusive)
        {
            // Clicking the tab that is already remembered changes nothing, so a tab never releases
            // itself.
            if (mTab != mCurrentSelectdTab)
            {
                if (mCurrentSelectdTab != null && mCurrentSelectdTab.isPressed)
                {
                    mCurrentSelectdTab.pressed = false;
                }
                mCurrentSelectdTab = mTab;
            }
        }
		// The confirm delegate fires on every tab click, whether exclusive mode is on or the tab
		// changed.
		if (OnConfirmCliekEvent != null)
		{
			OnConfirmCliekEvent(this);
		}
    }

    private void OnCheckBoxClick()
    {
        // Listeners are told about the click before the wrapped item handles it.
        if (OnCheckBoxClickEvent != null)
            OnCheckBoxClickEvent(this);

        if (mUIItem != null)
        {
            mUIItem.OnHandOn();
        }
    }

    public void FlushLabelBattleScore()
    {
        FlushBattleScore();
    }

    private void FlushPrice()
    {
        if (mPrice == null)
        {
            return;
        }

        // The text ends up empty whether or not an item is present.
        if (mUIItem == null || mUIItem.GetGameItem() == null || mUIItem.GetGameItem().baseItem == null)
        {
            mPrice.text = string.Empty;
            return;
        }

        mPrice.text = string.Empty;
    }

    private void FlushLevel()
    {
        if (mLabelLevel == null)
        {
            return;
        }
        mLabelLevel.color = Color.white;
        if (mLabelStaLevel != null)
        {
            mLabelStaLevel.color = Color.white;
        }

        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelLevel.text = string.Empty;
            return;
        }

        mLabelLevel.text = gameItem.baseItem.userMinLevel.ToString();

        // Entity 0 is taken as the local player; if it is not a UserEntity, no level colouring is
        // applied.
        var playerEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        // The level turns red when the player is below the item's minimum level. For example, a
        // level 20 player and userMinLevel 30 give red text on both labels; level 30 or higher
        // stays white.
        if (playerEntity != null && playerEntity.GetLevelValue() < gameItem.baseItem.userMinLevel)
        {
            mLabelLevel.color = Color.red;
            if (mLabelStaLevel != null)
            {
                mLabelStaLevel.color = Color.red;
            }
        }
    }

    private void FlushRole()
    {
        // The cached text is loaded before the null label check, so it is ready even for rows
        // without a role label.
        if (string.IsNullOrEmpty(mNoLimit))
        {
            mNoLimit = StringManagerParser.instance().GetStaticStringVal("NoLimit");
        }

        if (mLabelRole == null)
        {
            return;
        }
        // Colours are reset to white first because rows are reused, and the red warning from a
        // previous item must not carry over.
        mLabelRole.color = Color.white;
        if (mLabelStaRole != null)
        {
            mLabelStaRole.color = Color.white;
        }

        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelRole.text = string.Empty;
            return;
        }

        // Gems hide both role labels, and FlushProperty shows the gem property in their place.
        if (gameItem.baseItem.m_ItemType == TItemType.Gem)
        {
            if (mLabelRole != null)
                mLabelRole.gameObject.SetActive(false);
            if (mLabelStaRole != null)
                mLabelStaRole.gameObject.SetActive(false);
            return;
        }
        else
        {
            if (mLabelRole != null)
                mLabelRole.gameObject.SetActive(true);
            if (mLabelStaRole != null)
                mLabelStaRole.gameObject.SetActive(true);
        }

        // Items that are neither weapons nor equipment have no role rule and read as unrestricted.
        if (!ItemTypeSupport.IsWeapon(gameItem.baseItem.m_ItemType) && !ItemTypeSupport.IsEquipment(gameItem.baseItem.m_ItemType))
        {
            mLabelRole.text = mNoLimit;
            return;
        }

        var playerEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        List<ERole> rolReqList = gameItem.baseItem.GetRolReqList();
        if (rolReqList != null)
        {
            string text = string.Empty;

            // A list of exactly three roles is shown as "no limit". Any other count lists each
            // localized role name followed by a space, so two roles become "A B " with a trailing
            // space.
            if (rolReqList.Count == 3)
            {
                text = mNoLimit;
            }
            else
            {
                for (int i = 0; i < rolReqList.Count; i++)
                {
                    text += StringManagerParser.instance().GetStaticStringVal(rolReqList[i].ToString());
                    text += " ";
                }
            }

            mLabelRole.text = text;
        }
        else
        {
            mLabelRole.text =  mNoLimit;
        }

        // Red marks a role mismatch only when a list exists; a null list stays white even though
        // it reads as unrestricted.
        if (playerEntity != null && rolReqList != null && !rolReqList.Contains(playerEntity.mPlayerRole))
        {
            mLabelRole.color = Color.red;
            if (mLabelStaRole != null)
            {
                mLabelStaRole.color = Color.red;
            }
        }
    }

    private void FlushProperty()
    {
        if (mLabelProperty == null)
        {
            return;
        }

        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelProperty.text = string.Empty;
            return;
        }

        // The property label is visible only for gems and is hidden for every other item type.
        if (gameItem.baseItem.m_ItemType == TItemType.Gem)
        {
            mLabelProperty.gameObject.SetActive(true);
        }
        else
        {
            mLabelProperty.gameObject.SetActive(false);
            return;
        }

        // This builds text such as "PropertyName+15" from the gem type's property name and a
        // gemValue of 15.
        string text = string.Format("{0}+{1}", GemSlotManager.GetInstance().GetGemPropertyName(gameItem.baseItem.gemType), gameItem.baseItem.gemValue);
        mLabelProperty.text = text;
    }

    private void FlushName()
    {
        if (mLabelName == null)
        {
            return;
        }

        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelName.text = string.Empty;
            return;
        }

        string nameTemp = string.Empty;
        // Bound items get the localized "B" string appended directly to the base name.
        if (gameItem.GetBinded())
        {
            nameTemp = gameItem.baseItem.m_Name + StringManagerParser.instance().GetStaticStringVal("B");
        }
        else
        {
            nameTemp = gameItem.baseItem.m_Name;
        }
        // A quality of 0 shows the plain name, while quality 3 gives "Name +3". The colour always
        // follows the item class.
        if (gameItem.GetQuality() == 0)
        {
            mLabelName.text = nameTemp;
        }
        else
        {
            mLabelName.text = string.Format("{0} +{1}", nameTemp, gameItem.GetQuality());
        }

        mLabelName.color = ItemCommonConf.GetClassColor(gameItem.baseItem.ItemClass);

    }

    private void FlushBattleScore()
    {
        if (string.IsNullOrEmpty(mStaticShtBatScore))
        {
            mStaticShtBatScore = StringManagerParser.instance().GetStaticStringVal("ShtBatScore");
        }

        if (mLabelBatScore == null)
        {
            return;
        }

        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelBatScore.text = string.Empty;
            return;
        }

        if (ItemTypeSupport.IsWeapon(gameItem.baseItem.m_ItemType) || ItemTypeSupport.IsEquipment(gameItem.baseItem.m_ItemType))
        {
            // Weights are truncated to int before comparing.
            int bagScore = (int)gameItem.GetWeight();
            int equipScore = 0;
            GameItem equipItem = InventoriesManager.instance.GetEquipItemByBagItem(gameItem);
            var rolReqList = gameItem.baseItem.GetRolReqList();
            var playerEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
            // The equipped score decides the arrow. A matching role uses the equipped item's
            // weight, a mismatch reuses the bag score to show a neutral result, and no equipped
            // item uses 0, so any positive bag score shows as an upgrade. A null role list or a
            // missing player is also neutral.
            if (rolReqList != null && playerEntity != null)
            {
                if (equipItem != null)
                {
                    if (rolReqList.Contains(playerEntity.mPlayerRole))
                    {
                        equipScore = (int)equipItem.GetWeight();
                    }
                    else
                    {
                        equipScore = bagScore;
                    }
                }
                else
                {
                    equipScore = 0;
                }
            }
            else
            {
                equipScore = bagScore;
            }
            // For example, a bag weight of 120 against an equipped weight of 100 gives "↑120" in
            // green. Against 150 it gives "↓120" in red, and against 120 it gives plain "120" in
            // white.
            if (equipScore > bagScore)
            {
                mLabelBatScore.text = string.Format(mStyDownScore, bagScore);
                mLabelBatScore.color = Color.red;
            }
            else if (equipScore == bagScore)
            {
                mLabelBatScore.text = string.Format(mStyEquipScore, bagScore);
                mLabelBatScore.color = Color.white;
            }
            else
            {
                mLabelBatScore.text = string.Format(mStyUpScore, bagScore);
                mLabelBatScore.color = Color.green;
            }
        }
        else
        {
            mLabelBatScore.text = string.Empty;
        }
    }

    /// <summary>
    /// Each Flush method checks its own label and item, so the order only matters for shared state.
    /// FlushLabelBattleScore runs the same battle score code again.
    /// </summary>
    private void FlushItemInfos()
    {
        FlushName();
        FlushBattleScore();
        FlushLevel();
        FlushRole();
        FlushProperty();
        FlushPrice();
        FlushLabelBattleScore();
    }

    /// <summary>
    /// Child lookups use fixed names from the prefab, and any missing child simply leaves its field
    /// null. The "$l" labels are the static captions next to the level and role values, and they
    /// are only recoloured.
    /// </summary>
    public void Awake()
    {
        mParent = this.gameObject;
        GameObject go = null;
        mCheckBox = ObjectCommon.GetChildComponent<ExUICheckbox>(mParent, "Background");
        if (mCheckBox != null)
        {
            mCheckBox.onClickEvent = OnCheckBoxClick;
        }
        mButton = ObjectCommon.GetChildComponent<ExUIButton>(mParent, "b2");
        // The "b2" button is hidden and not wired to anything.
        if (mButton != null)
            mButton.gameObject.SetActive(false);
        mTab = ObjectCommon.GetChildComponent<ExUITab>(mParent, "b1");
        if (mTab != null)
        {
            UIEventListener uie = UIEventListener.Get(mTab.gameObject);
            if (uie != null)
            {
                uie.onClick = OnTabClicked;
            }
        }
        mLabelStaLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l2");
        mLabelStaRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l3");
        mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParent, "l1");
        mLabelLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "l2");
        mLabelRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "l3");
        mLabelBatScore = ObjectCommon.GetChildComponent<UILabel>(mParent, "l4");
        mLabelProperty = ObjectCommon.GetChildComponent<UILabel>(mParent, "l5");
        mPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl1");
        var labelBattleScore = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl2");
        go = ObjectCommon.GetChild(mParent, "it1", false);
        if (go != null)
        {
            // A fresh GameUIItem is added to the item child at startup, and every slot query below
            // goes through it.
            mUIItem = go.AddComponent<GameUIItem>();
            var iconSprite = ObjectCommon.GetChild(go, "ss3", true);
            if (iconSprite != null)
            {
                mUIItem.spirteIcon = iconSprite.GetComponent<UISlicedSprite>();
            }
            mUIItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(go, "ss4");
            if (mUIItem.qualityIcon != null)
            {
                // The quality frame, the new marker and the selection sprite are placed at z -8,
                // -9 and -10 so they stack in a fixed order over the icon.
                mUIItem.qualityIcon.transform.localPosition = new Vector3(0f, 0f, -8f);
                mUIItem.qualityIcon.transform.localScale = new Vector3(86f, 86f, 1f);
            }
            mUIItem.spriteRedCover = ObjectCommon.GetChild(go, "sh", true);
            if (mUIItem.spriteRedCover != null)
            {
                mUIItem.spriteRedCover.SetActive(false);
            }
            mUIItem.mIsNewSprite = ObjectCommon.GetChildComponent<UISprite>(go, "s1");
            if (mUIItem.mIsNewSprite != null)
            {
                Vector3 v3 = mUIItem.mIsNewSprite.gameObject.transform.localPosition;
                v3.z = -9f;
                mUIItem.mIsNewSprite.gameObject.transform.localPosition = v3;
            }
            mHoverObject = ObjectCommon.GetChild(go, "b1", true);
            ExUIButton eb = mHoverObject.GetComponent<ExUIButton>();
            if (eb != null)
            {
                // Clicking the hover button opens the same tooltip as ShowInfo.
                eb.OnButtonClick = ShowItemInfo;
            }
            mUIItem.mSelectedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(go, "ss2");
            if (mUIItem.mSelectedSprite != null)
            {
                mUIItem.mSelectedSprite.transform.localPosition = new Vector3(0, 0, -10.0f);
                mUIItem.mSelectedSprite.transform.localScale = new Vector3(90, 90, 1);
            }
            var count = ObjectCommon.GetChild(go, "l1", true);
            if (count != null)
            {
                mUIItem.labelCount = count.GetComponent<UILabel>();
            }
            mUIItem.labelQhLevel = ObjectCommon.GetChildComponent<UILabel>(go, "lqh");
            // The "rl2" rich label belongs to the row but is handed to the GameUIItem, which owns
            // its text.
            mUIItem.mLabelBattleScore = labelBattleScore;
            var spriteEquiped = ObjectCommon.GetChild(go, "se", true);
            if (spriteEquiped != null)
            {
                mUIItem.mSpriteEquiped = spriteEquiped.GetComponent<UISlicedSprite>();
            }
        }
    }

    public void ChangeIndex(TInventory inv, int index)
    {
        if (mUIItem == null)
        {
            return;
        }

        // The slot is reassigned and the icon redrawn before any label is refreshed, because the
        // label code reads the item from mUIItem.
        mUIItem.ChangeIndex(inv, index);
        mUIItem.ForceFlushItem();
        // Empty slots hide the whole row, but the labels are still refreshed to empty text.
        if (mUIItem.GetGameItem() == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

		FlushItemInfos();
		
		
        // Reusing a row for another slot always clears its checkbox, so a check never moves to a
        // different item.
        if (mCheckBox != null)
        {
            mCheckBox.isChecked = false;
        }
		
    }

    public ExUICheckbox GetUICheckBox()
    {
        return mCheckBox;
    }

    public GameItem GetGameItem()
    {
        if (mUIItem == null)
        {
            return null;
        }

        return mUIItem.GetGameItem();
    }

    public void Checked(bool check)
    {
        if (mCheckBox == null)
        {
            return;
        }

        // The checkbox is written only when its value actually changes.
        if (mCheckBox.isChecked == check)
        {
            return;
        }

        mCheckBox.isChecked = check;
    }

    public UIInventoryIndex mIndex
    {
        get
        {
            // Without a wrapped item, this returns a fixed index built from
            // TInventory.MaxPetAnimal and the bag count constant instead of throwing.
            if (mUIItem == null)
            {
                UIInventoryIndex idx;
                idx.gridtype = TInventory.MaxPetAnimal;
                idx.index = DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
                return idx;
            }
            return mUIItem.mIndex;
        }
    }

    public GameObject ItemGameObject
    {
        get
        {
            if (mUIItem == null)
            {
                return null;
            }
            return mUIItem.gameObject;
        }
    }

    public GameObject ParentObject
    {
        get
        {
            return mParent;
        }
    }

    /// <summary>
    /// A row without a checkbox always reports unchecked.
    /// </summary>
    public bool IsChecked
    {
        get
        {
            if (mCheckBox == null)
            {
                return false;
            }
            return mCheckBox.isChecked;
        }
    }

    /// <summary>
    /// A caller-assigned number that this class stores but never reads.
    /// </summary>
    public int SignIndex
    {
        set
        {
            mSignIndex = value;
        }
        get
        {
            return mSignIndex;
        }
    }

    /// <summary>
    /// Releases the remembered tab but keeps the reference, so a later click on that same tab will
    /// not release it again.
    /// </summary>
    public static void UnTabCurrentItem()
    {
        if (mCurrentSelectdTab == null)
        {
            return;
        }
        mCurrentSelectdTab.pressed = false;
    }

    private GameObject mParent;
    private ExUICheckbox mCheckBox;
    private ExUIButton mButton;
    private UILabel mLabelName;
    private UILabel mLabelBatScore;
    private UILabel mLabelStaLevel;
    private UILabel mLabelLevel;
    private UILabel mLabelStaRole;
    private UILabel mLabelRole;
    private UILabel mLabelProperty;
    private ExUIRichLabel mPrice;
    public ExUITab mTab;
    private GameObject mHoverObject;
    /// <summary>
    /// Set only in Awake when the "it1" child exists, and every slot and item query goes through
    /// it.
    /// </summary>
    private GameUIItem mUIItem;
    private int mSignIndex;
    private UISlicedSprite mSpriteEquiped;
}
