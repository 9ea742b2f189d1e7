/*
 * Shows the prompt that asks the player to confirm entering PvP while PvPManager counts down the
 * time left. OK calls ConfirmEnterPVP, Cancel calls CancelEnterPVP, and both then close
 * "PSM_AthleticsMessage". Update closes the prompt with no call to either method when the whole
 * seconds reach zero; until then it redraws the remaining time.
 */
using UnityEngine;
using System.Text;

internal class UIPvPWait4Confirm : GameUIPanelBase
{
	private ExUIButton mOk = null;
	private ExUIButton mCancle = null;
	private ExUIRichLabel mLblLeftTime = null;
	private StringBuilder mBuffer = new StringBuilder (256);

	public UIPvPWait4Confirm ()
	{
	}

	public override void OnRemove ()
	{
		mOk = null;
		mCancle = null;
		mLblLeftTime = null;
		mBuffer.Length = 0;
		mBuffer = null;
	}

	private void Awake ()
	{
		GameObject anchor = ObjectCommon.GetChild (gameObject, "Anchor/Window", true);
		if (anchor == null)
			return;

		mOk = ObjectCommon.GetChildComponent< ExUIButton > (anchor, "b1");
		if (null == mOk) {

			// Awake stops at the first missing widget, so widgets after it stay unbound; without
			// b1, Cancel gets no handler.
			return;
		} else {
			mOk.OnButtonClick = OnClickOk;
		}

		mCancle = ObjectCommon.GetChildComponent< ExUIButton > (anchor, "b3");
		if (null == mCancle) {

			return;
		} else {
			mCancle.OnButtonClick = OnClickCancle;
		}

		mLblLeftTime = ObjectCommon.GetChildComponent<ExUIRichLabel> (anchor, "rl1");
		if (null == mLblLeftTime) {

			return;
		}
	}

	private void Close ()
	{
		GameUIManager.instance.ShowWindow("PSM_AthleticsMessage", false, null);
	}

	public override void OnClose ()
	{
	}

	private void OnClickOk ()
	{
		FenteDex.Singleton<PvPManager>.GetInstance().ConfirmEnterPVP();
		Close ();
	}

	private void OnClickCancle ()
	{
		FenteDex.Singleton<PvPManager>.GetInstance().CancelEnterPVP();
		Close ();
	}

	public override void OnShow ()
	{
		RefreshLeftTime ();
	}

	private void Update ()
	{
		// The countdown belongs to PvPManager; this panel only reads mConfirmLeftTime, truncating
		// it to whole seconds.
		if ((int)FenteDex.Singleton<PvPManager>.GetInstance().mConfirmLeftTime == 0) {
			Close ();
		}
		else {
			RefreshLeftTime ();
		}
	}

	private void RefreshLeftTime ()
	{
		int lefttime = (int)FenteDex.Singleton<PvPManager>.GetInstance().mConfirmLeftTime;

		if (null != mLblLeftTime) {
			mBuffer.AppendFormat (GalsaTix.StringManagerParser.instance ().GetStaticStringVal ("left_time"), lefttime);
			mLblLeftTime.text = mBuffer.ToString ();
			mBuffer.Length = 0;
		}
	}

}
