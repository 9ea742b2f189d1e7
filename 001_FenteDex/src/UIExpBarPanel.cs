/*
 * Shows the user's experience as a progress bar with "current/max (percent)" text. Values are
 * seeded from the user entity in Awake and then replaced from GEExpChanged and GEMaxExpChanged,
 * each carrying its new value in parameter idx0.
 */
using UnityEngine;
using System.Text;
using FenteDex;

public class UIExpBarPanel : GameUIPanelBase
{
    ExUIProgressBar mExp;
    protected long mMaxExp;
    long mCurExp;
    /// <summary>
    /// Reused on every update, so the label text is rebuilt in one buffer.
    /// </summary>
    StringBuilder mStringExp = new StringBuilder(64);
    // Use this for initialization
    void Awake()
    {
        mExp = ObjectCommon.GetChild(gameObject, "pb1", true).GetComponent<ExUIProgressBar>();
        ClientEventManager.Instance.AddProcessFunction(Common.GameEventID.GEExpChanged, OnExpChanged);
        ClientEventManager.Instance.AddProcessFunction(Common.GameEventID.GEMaxExpChanged, OnMaxExpChanged);

        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if(user == null)
        {
            // Without a user entity the bar keeps its defaults until the first event arrives.
            return;
        }

        mMaxExp = user.GetMaxExpValue();
        mCurExp = user.GetExpValue();

        Flush();
    }

    private void OnExpChanged(ClientEvent eve)
    {
        eve.GetParameter<long>(ref mCurExp, (short)ClientEvent.Parameter.idx0);
        Flush();
    }

    private void OnMaxExpChanged(ClientEvent eve)
    {
        eve.GetParameter<long>(ref mMaxExp,(short)ClientEvent.Parameter.idx0);
        Flush();
    }

    private void Flush()
    {
        // Without a center label, the slider is not updated either.
        if (mExp.centerLabel == null)
            return;

        float val = 0;
        // A zero maximum leaves the fraction at 0 and avoids the division. With 250 of 1000, for
        // example, val is 0.25, and the text shows 250/1000 followed by 25% in P format.
        if (mMaxExp == 0)
        {
            mExp.sliderValue = 0;           
        }
        else
        {
            val = mCurExp / (float)mMaxExp;
            mExp.sliderValue = val;
        }

        mStringExp.Length = 0;
        mStringExp.AppendFormat("{0}/{1} ({2:P})", mCurExp.ToString(), mMaxExp.ToString(),val);
        mExp.centerLabel.text = mStringExp.ToString();
    }

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// Unsubscribes both handlers and resets the values.
    /// </summary>
    public override void OnRemove()
    {
        ClientEventManager.Instance.RemoveProcessFunction(Common.GameEventID.GEExpChanged, OnExpChanged);
        ClientEventManager.Instance.RemoveProcessFunction(Common.GameEventID.GEMaxExpChanged, OnMaxExpChanged);
        mExp = null;
        mMaxExp = 0;
        mCurExp = 0;
    }
}
