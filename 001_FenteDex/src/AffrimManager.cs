/*
 * A singleton that holds the warning text and the affirm and cancel callbacks for AffirmPanel.
 * ShowAffrimWindow stores all three before asking for "PAF_Affirm" to be shown.
 */
using UnityEngine;
using FenteDex;

class AffrimManager : Singleton<AffrimManager>
{
	public string WarningWords;
	public Common.VoidDelegate OnAffirmed;
	public Common.VoidDelegate OnCanceled;
	

    public AffrimManager()
    {  
    }

	public void ShowAffrimWindow(string warningWords, Common.VoidDelegate onAffirmed, Common.VoidDelegate onCanceled)
	{
		OnAffirmed = onAffirmed;
		OnCanceled = onCanceled;
		WarningWords = warningWords;
		GameUIManager.instance.ShowWindow("PAF_Affirm", true);
	}


}
