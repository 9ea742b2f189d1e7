/*
 * Shows the result panel for a single PvP match and closes it by itself after a sixty-second
 * countdown. Awake looks up the widgets by child path once. OnShow resets the timer, fills the
 * labels from DungeonManager's two PvP statistics entries, and plays a title pop animation and a
 * camera shake. Entry 0 is shown as the winner side and entry 1 as the loser side. Update ticks
 * the countdown and closes the window "PAE_AthleticsEnd" when it runs out; the OK button also
 * closes it and leaves the dungeon unless the current map is a safe land.
 */
using UnityEngine;
using System.Collections;
using System.Text;

internal class UIPvPOLSingleCalc : GameUIPanelBase
{
	private ExUIButton mOk = null;
	private UILabel mLblLeftTime = null;
	private const int mLblNum = 10;
	/// <summary>
	/// Filled in Awake from children lv2/l1 to lv2/l10, so index i holds label l(i+1); FlushData2UI
	/// writes indices 0–3 and 6–9.
	/// </summary>
	private UILabel[] mScoreLbl = new UILabel[mLblNum];
	private UISlicedSprite mSpriteTitle = null;
	private UISlicedSprite mSpriteBK = null;
	private GameObject mObjTitle = null;
	/// <summary>
	/// Kept so FlushData2UI can restore the title's original size after a draw has swapped its
	/// axes.
	/// </summary>
	private Vector3 mSpriteTitleScale;
	private float mLeftTime = 60.0f;
	private StringBuilder mBuffer = new StringBuilder (256);

	public UIPvPOLSingleCalc ()
	{
	}

	public override void OnRemove ()
	{
		mOk = null;
		mLblLeftTime = null;
		mScoreLbl = null;
		mSpriteTitle = null;
		mSpriteBK = null;
		mObjTitle = null;
		mBuffer.Length = 0;
		// The widgets found in Awake are not looked up again, so the panel is not usable after
		// this.
		mBuffer = null;
	}

	private void Awake ()
	{
		GameObject anchor = ObjectCommon.GetChild (gameObject, "Anchor/Window", true);
		if (anchor == null)
			return;

		mObjTitle = ObjectCommon.GetChild (anchor, "lv0/victory", true);
		if (null == mObjTitle) {
				
		}

		mSpriteTitle = ObjectCommon.GetChildComponent<UISlicedSprite> (anchor, "lv0/victory/s_victory");
		if (null == mSpriteTitle) {

		} else {
			// Recorded before FlushData2UI changes the scale, so it holds the layout size.
			mSpriteTitleScale = mSpriteTitle.transform.localScale;
		}

		mSpriteBK = ObjectCommon.GetChildComponent<UISlicedSprite> (anchor, "lv0/victory/ss01");
		if (null == mSpriteBK) {

		}

		mOk = ObjectCommon.GetChildComponent< ExUIButton > (anchor, "lv1/b_enter");
		if (null == mOk) {
				
		} else {
			mOk.OnButtonClick = OnClickOk;
		}

		// lv2/l11 holds the countdown text, apart from the ten score labels.
		mLblLeftTime = ObjectCommon.GetChildComponent<UILabel> (anchor, "lv2/l11");
		if (null == mLblLeftTime) {

		}

		StringBuilder sb = new StringBuilder (256);
		for (int i = 0; i < mScoreLbl.Length; ++i) {
			sb.AppendFormat ("lv2/l{0}", i + 1);
			mScoreLbl [i] = ObjectCommon.GetChildComponent<UILabel> (anchor, sb.ToString ());
			// The builder is emptied each pass so the next path is not appended to the previous
			// one.
			sb.Length = 0;
		}
	}

	public override void OnShow ()
	{
		// Resetting here restarts the full countdown each time the panel is shown.
		mLeftTime = 60.0f;

		FlushData2UI ();
		RefreshLeftTime ();

		if (null != mObjTitle) {
			// The normal scale is read before doubling so the second tween can bring the title
			// back to it.
			Vector3 normalScale = mObjTitle.transform.localScale;
			Vector3 syncScale = new Vector3 ();
			syncScale.x = normalScale.x * 2;
			syncScale.y = normalScale.y * 2;
			mObjTitle.transform.localScale	= syncScale;

			Hashtable param = iTween.Hash ("scale", syncScale, 
								"time", 0.10, 
								"easetype", "easeOutExpo", 
								"delay", 0,
								"islocal", true);
			// The title is already doubled, so this first 0.1 s tween holds it there until the
			// shrink starts.
			iTween.ScaleTo (mObjTitle, param);

			param = iTween.Hash ("scale", normalScale, 
								"time", 0.25, 
								"easetype", "easeInExpo", 
								"delay", 0.1,
								"islocal", true,
								"oncomplete", "OnScaleEnd",
								"oncompleteparams", "Rise stopped.");
			// Starting after 0.1 s, it shrinks back over 0.25 s and then calls OnScaleEnd, which
			// plays the finish sound.
			iTween.ScaleTo (mObjTitle, param);
			
			param = iTween.Hash ("y", 0.02, "time", 0.25, "delay", 0.60f);
			// The shake starts at 0.6 s, after the title has settled.
			iTween.ShakePosition( UICamera.currentCamera.gameObject, param);
		}
	}

	private void OnScaleEnd (string str)
	{
		Debug.Log ("================================" + str);
        FenteDex.Singleton<AudioManager>.GetInstance().PlayAudioSimple("fbfinish");
	}

	private void Update ()
	{
		mLeftTime -= Time.deltaTime;

		RefreshLeftTime ();

		// The cast truncates toward zero, so the panel closes on the first frame with less than
		// one second left; for example 0.98 becomes 0.
		if ((int)mLeftTime == 0) {
			Close ();
		}
	}

	private void RefreshLeftTime ()
	{
		int lefttime = (int)mLeftTime;

		if (null != mLblLeftTime) {
			// The "left_time" static string is used as a format with the whole seconds as argument
			// {0}.
			mBuffer.AppendFormat (GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("left_time"), lefttime);
			mLblLeftTime.text = mBuffer.ToString ();
			mBuffer.Length = 0;
		}
	}

	// flush data to ui
	private bool FlushData2UI ()
	{
		FenteDex.DungeonPvPStatics info = FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance ().mPvPStatics [0];
		FenteDex.DungeonPvPStatics info2 = FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().mPvPStatics[1];

		// If either statistics entry is missing, every label keeps its previous text.
		if (info == null || info2 == null)
			return false;

		FenteDex.EntityCL entity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetEntityByDatasetId(info.mPlayerDataSetId);
		FenteDex.EntityCL entity2 = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetEntityByDatasetId(FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().mPvPStatics[1].mPlayerDataSetId);
		FenteDex.PlayerEntity winer = entity as FenteDex.PlayerEntity;
		FenteDex.PlayerEntity loser = entity2 as FenteDex.PlayerEntity;

		if (winer != null) {
			if (FenteDex.Singleton<PvPManager>.GetInstance ().PvPIsDraw ()) {
				// A draw swaps the title's x and y scale and turns it 90 degrees about z; the
				// other branches restore the stored scale and zero rotation.
				mSpriteTitle.spriteName = "pingju";
				if (mSpriteBK != null)
					mSpriteBK.gameObject.SetActive (false);

				Vector3 rotation = Vector3.zero;
				rotation.Set(mSpriteTitleScale.y, mSpriteTitleScale.x, mSpriteTitleScale.z);
				mSpriteTitle.transform.localScale = rotation;
				rotation.Set(0 ,0 ,90);
				mSpriteTitle.transform.localEulerAngles = rotation;
			} else if (winer.GetSlot () == 0) {
				mSpriteTitle.spriteName = "shengli";
				if (mSpriteBK != null)
					mSpriteBK.gameObject.SetActive (true);

				mSpriteTitle.transform.localScale = mSpriteTitleScale;
				mSpriteTitle.transform.localEulerAngles = Vector3.zero;
			} else {
				mSpriteTitle.spriteName = "shibai";
				if (mSpriteBK != null)
					mSpriteBK.gameObject.SetActive (false);

				mSpriteTitle.transform.localScale = mSpriteTitleScale;
				mSpriteTitle.transform.localEulerAngles = Vector3.zero;
			}

			string name = winer.GetShortName ();
			if (string.IsNullOrEmpty (name)) {
				name = GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("victor");
			}
			mScoreLbl [0].text = name;
		} else {
			mSpriteTitle.spriteName = "shibai";
			// When the winner entity is not found, the title falls back to "shibai" and only the
			// name is set from the "victor" string.
			mScoreLbl [0].text = GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("victor");
		}

		mScoreLbl [2].text = info.mPlayerBattleScore.ToString ();
		mScoreLbl [6].text = info.mPvPScore.ToString ();
		mScoreLbl [8].text = info.mPvPHonor.ToString ();
		// The first entry's three numbers turn red on a draw and green otherwise; the second
		// entry's are always red.
		if (FenteDex.Singleton<PvPManager>.GetInstance().PvPIsDraw()) {
			mScoreLbl [2].color = Color.red;
			mScoreLbl [6].color = Color.red;
			mScoreLbl [8].color = Color.red;
		} else {
			mScoreLbl [2].color = Color.green;
			mScoreLbl [6].color = Color.green;
			mScoreLbl [8].color = Color.green;
		}

		if (loser != null) {
			string name = loser.GetShortName ();
			if (string.IsNullOrEmpty (name)) {
				name = GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("failer");
			}
			mScoreLbl [1].text = name;
		} else {
			mScoreLbl [1].text = GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("failer");
		}

		mScoreLbl [3].text = info2.mPlayerBattleScore.ToString ();
		mScoreLbl [3].color = Color.red;
		mScoreLbl [7].text = info2.mPvPScore.ToString ();
		mScoreLbl [7].color = Color.red;
		mScoreLbl [9].text = info2.mPvPHonor.ToString ();
		mScoreLbl [9].color = Color.red;

		return true;
	}

	private void Close ()
	{
		GameUIManager.instance.ShowWindow("PAE_AthleticsEnd", false, null);
	}

	public override void OnClose ()
	{
	}

	private void OnClickClose ()
	{
		Close ();
	}

	private void OnClickOk ()
	{
		// The window is closed first; the map id then decides whether the player also leaves the
		// dungeon.
		Close ();
		ushort mapid = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().MapID;
        if (!FenteDex.SceneManager.GetInstance().IsInSafeLand(mapid))
        {
            FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().LeaveDungeon();
        }
	}
}
