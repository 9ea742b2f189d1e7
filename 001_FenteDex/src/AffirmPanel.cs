/*
 * A confirmation dialog that shows the warning text held by AffrimManager and then hides the
 * "PAF_Affirm" window. Clicking b2 runs the manager's affirm callback first, and clicking b1 or b3
 * runs its cancel callback first. Awake wires the three buttons and finds the rich label, and
 * OnShow copies the current WarningWords into that label.
 */
using UnityEngine;

public class AffirmPanel : GameUIPanelBase
{
	private ExUIRichLabel mRichLabel;

    public AffirmPanel()
    {     
    }

    void Awake()
    {
		GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.MaxLevel);

		GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
		GameObject buttonOk = ObjectCommon.GetChild(window, "b2");
		if(buttonOk != null)
		{
			ExUIButton bo =  buttonOk.GetComponent<ExUIButton>();
			if(bo != null)
			{
				bo.OnButtonClick += OnButtonOkClicked;
			}
		
		}
		GameObject buttonCancel = ObjectCommon.GetChild(window, "b1");
		if(buttonCancel != null)
		{
			ExUIButton bc = buttonCancel.GetComponent<ExUIButton>();
			if(bc != null)
			{
				// This plain assignment replaces any handler already on b1, while b2 and b3 add
				// their handlers with +=.
				bc.OnButtonClick = OnCancelClicked;
			}

		}
		GameObject buttonClose = ObjectCommon.GetChild(window, "b3");
		if(buttonClose != null)
		{
			ExUIButton bcc = buttonClose.GetComponent<ExUIButton>();
			if(bcc != null)
			{
				bcc.OnButtonClick += OnCancelClicked;
			}
			
		}
		
		GameObject warningObj = ObjectCommon.GetChild(window, "rl1");
		if(warningObj != null)
		{
			mRichLabel = warningObj.GetComponent<ExUIRichLabel>();	
		}

    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
		// The text is read again each time the panel is shown, so it reflects whatever
		// WarningWords was set last.
		mRichLabel.text = AffrimManager.GetInstance().WarningWords;
    }

	private void OnButtonOkClicked()
	{
		if(AffrimManager.GetInstance().OnAffirmed != null)
		{
			AffrimManager.GetInstance().OnAffirmed();
		}

		// The callback runs before the window is hidden, and both click handlers end by hiding the
		// same window.
		GameUIManager.instance.ShowWindow("PAF_Affirm", false);
	}

	private void OnCancelClicked()
	{
		if(AffrimManager.GetInstance().OnCanceled != null)
		{
			AffrimManager.GetInstance().OnCanceled();
		}

		GameUIManager.instance.ShowWindow("PAF_Affirm", false);
	}

	public override void OnRemove()
	{
		mRichLabel = null;
	}

}
