/*
 * Shows two columns of sixteen special property numbers for another character, read from
 * characterSpecialFroce and characterSpecialResistent. Awake looks up each label under lv1/at3 by
 * name from the two static tables and sets it to 0. OnShow fetches both arrays from the game
 * client and writes them into the labels. The close button hides the window, and clear then zeroes
 * the labels and drops the arrays. OnRemove releases every reference.
 */
using System.Text;
using Common;
using UnityEngine;

public class UIOtherCharacterSpecialPropertyPanel : GameUIPanelBase
{
	private void Awake()
	{
		GameUIManager.SetUILayer(base.gameObject, UILayerLevel.Level_11);
		this.mWindow = ObjectCommon.GetChild(base.gameObject, "Anchor/Window", true);
		GameObject child = ObjectCommon.GetChild(this.mWindow, "lv0/bquit", true);
		if (child != null)
		{
			UIEventListener uieventListener = UIEventListener.Get(child);
			uieventListener.onClick = new UIEventListener.VoidDelegate(this.OnClickCloseButton);
		}
		// Label i is found at lv1/at3/ followed by entry i of the name table. The first eight
		// entries are "NULL", so those lookups use lv1/at3/NULL and leave the label null unless
		// such a child exists.
		this.mForceSpecialPropertyLabel = new UILabel[16];
		for (int i = 0; i < 16; i++)
		{
			if (i < this.mForceSpecialPropertyLabel.Length)
			{
				// The shared StringBuilder is emptied before each path is built.
				this.mSB.Length = 0;
				this.mSB.AppendFormat("lv1/at3/{0}", UIOtherCharacterSpecialPropertyPanel.NameUIEquip_Lab_Force_SpecialProperty[i]);
				this.mForceSpecialPropertyLabel[i] = ObjectCommon.GetChildComponent<UILabel>(this.mWindow, this.mSB.ToString());
				if (this.mForceSpecialPropertyLabel[i] != null)
				{
					this.mForceSpecialPropertyLabel[i].text = "0";
				}
			}
		}
		this.mFendForceSpecialPropertyLabel = new UILabel[16];
		for (int j = 0; j < 16; j++)
		{
			if (j < this.mFendForceSpecialPropertyLabel.Length)
			{
				this.mSB.Length = 0;
				this.mSB.AppendFormat("lv1/at3/{0}", UIOtherCharacterSpecialPropertyPanel.NameUIEquip_Lab_FendForce_SpecialProperty[j]);
				this.mFendForceSpecialPropertyLabel[j] = ObjectCommon.GetChildComponent<UILabel>(this.mWindow, this.mSB.ToString());
				if (this.mFendForceSpecialPropertyLabel[j] != null)
				{
					this.mFendForceSpecialPropertyLabel[j].text = "0";
				}
			}
		}
	}

	private void InitSpecialPropertiesLabel()
	{
		// Does nothing until InitList has supplied both arrays.
		if (this.mForce == null || this.mFend == null)
		{
			return;
		}
		// num advances only when a label exists, so the found labels take the values in order.
		// Example: if only labels 8 to 15 exist, label 8 shows mForce[0] and label 15 shows
		// mForce[7].
		int num = 0;
		for (int i = 0; i < 16; i++)
		{
			if (i < this.mForceSpecialPropertyLabel.Length)
			{
				if (this.mForceSpecialPropertyLabel[i] != null && this.mForce != null)
				{
					this.mForceSpecialPropertyLabel[i].text = this.mForce[num++].ToString();
				}
			}
		}
		num = 0;
		for (int j = 0; j < 16; j++)
		{
			if (j < this.mFendForceSpecialPropertyLabel.Length && this.mFendForceSpecialPropertyLabel[j] != null && this.mFend != null)
			{
				this.mFendForceSpecialPropertyLabel[j].text = this.mFend[num++].ToString();
			}
		}
	}

	private void InitList()
	{
		this.mForce = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.characterSpecialFroce;
		this.mFend = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.characterSpecialResistent;
	}

	public override void OnShow()
	{
		// InitList must run first; otherwise InitSpecialPropertiesLabel returns early.
		this.InitList();
		this.InitSpecialPropertiesLabel();
	}

	public override void OnClose()
	{
	}

	public override void OnRemove()
	{
		// The label arrays are null after this, so clear and InitSpecialPropertiesLabel must not
		// run again on this instance.
		this.mForceSpecialPropertyLabel = null;
		this.mFendForceSpecialPropertyLabel = null;
		this.mForce = null;
		this.mFend = null;
		this.mWindow = null;
	}

	private void OnClickCloseButton(GameObject go)
	{
		// Hides the window through GameUIManager, then zeroes the labels and drops the value
		// arrays.
		GameUIManager.instance.ShowWindow("PEI_ElementInformation", false, null);
		this.clear();
	}

	private void clear()
	{
		// Repeats the Awake lookup, so each label is found again before being set to 0.
		for (int i = 0; i < 16; i++)
		{
			if (i < this.mForceSpecialPropertyLabel.Length)
			{
				this.mSB.Length = 0;
				this.mSB.AppendFormat("lv1/at3/{0}", UIOtherCharacterSpecialPropertyPanel.NameUIEquip_Lab_Force_SpecialProperty[i]);
				this.mForceSpecialPropertyLabel[i] = ObjectCommon.GetChildComponent<UILabel>(this.mWindow, this.mSB.ToString());
				if (this.mForceSpecialPropertyLabel[i] != null)
				{
					this.mForceSpecialPropertyLabel[i].text = "0";
				}
			}
		}
		for (int j = 0; j < 16; j++)
		{
			if (j < this.mFendForceSpecialPropertyLabel.Length)
			{
				this.mSB.Length = 0;
				this.mSB.AppendFormat("lv1/at3/{0}", UIOtherCharacterSpecialPropertyPanel.NameUIEquip_Lab_FendForce_SpecialProperty[j]);
				this.mFendForceSpecialPropertyLabel[j] = ObjectCommon.GetChildComponent<UILabel>(this.mWindow, this.mSB.ToString());
				if (this.mFendForceSpecialPropertyLabel[j] != null)
				{
					this.mFendForceSpecialPropertyLabel[j].text = "0";
				}
			}
		}
		this.mForce = null;
		this.mFend = null;
	}

	private UILabel[] mForceSpecialPropertyLabel;

	private UILabel[] mFendForceSpecialPropertyLabel;

	/// <summary>
	/// Path suffixes for the first column, indexed 0 to 15; Awake and clear read all sixteen
	/// entries.
	/// </summary>
	public static string[] NameUIEquip_Lab_Force_SpecialProperty = new string[]
	{
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"l2",
		"l3",
		"l5",
		"l1",
		"l4",
		"l7",
		"l8",
		"l6"
	};

	/// <summary>
	/// Path suffixes for the second column, read the same way as the first table.
	/// </summary>
	public static string[] NameUIEquip_Lab_FendForce_SpecialProperty = new string[]
	{
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"NULL",
		"l10",
		"l11",
		"l13",
		"l9",
		"l12",
		"l15",
		"l16",
		"l14"
	};

	private StringBuilder mSB = new StringBuilder();

	private uint[] mForce;

	private uint[] mFend;

	private GameObject mWindow;
}
