/*
 * One reward mission in a mission list: its goal ("rl1", the static text MissionGoal_<mission id>),
 * up to mMaxRewards reward icons ("item/o_ic_1" ...), the commit button "item/b_ok" and the done mark "s1". The item follows its
 * mission: the button is greyed while the mission cannot be committed and hidden once it is
 * committed. Clicking the button calls OnButtonClicked, which each kind of mission overrides to
 * send its commit.
 */
using UnityEngine;
using System.Text;
using Common;

public class UIMissionListItem : EXUIListItemTest
{
    public MissionBase mMission;
    protected int mMaxRewards = 0;

    protected ExUIRichLabel mDescriptionLabel;
    protected ExUIButton mStateButton;
    protected GameObject mDoneObj;
    protected UISimpleReward[] mRewards;

    public override void Init(GameObject obj)
    {
        base.Init(obj);

        mDescriptionLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mStateButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "item/b_ok");
        if (mStateButton != null)
        {
            mStateButton.OnButtonClick = OnButtonClicked;
        }
        mDoneObj = ObjectCommon.GetChild(obj, "s1", true);

        StringBuilder sb = new StringBuilder();
        mRewards = new UISimpleReward[mMaxRewards];
        for (int i = 0; i < mMaxRewards; ++i)
        {
            sb.Length = 0;
            sb.AppendFormat("item/o_ic_{0}", i + 1);
            mRewards[i] = new UISimpleReward(ObjectCommon.GetChild(obj, sb.ToString(), true));
        }
    }

    public void SetMission(MissionBase mission)
    {
        mMission = mission;
        if (mMission != null)
        {
            mMission.mDelegate = Flush;
        }
        Flush();
    }

    public virtual void Flush()
    {
        if (mMission == null)
        {
            return;
        }

        if (mDescriptionLabel != null)
        {
            mDescriptionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("MissionGoal_" + mMission.GetMissionId());
        }
        TMissionState state = mMission.GetState();
        if (mDoneObj != null)
        {
            mDoneObj.SetActive(state == TMissionState.Commited);
        }
        if (mStateButton != null)
        {
            mStateButton.gameObject.SetActive(state != TMissionState.Commited);
            mStateButton.disable = (state == TMissionState.CannotCommit);
        }

        if (mRewards == null)
        {
            return;
        }
        for (byte i = 0; i < mRewards.Length; ++i)
        {
            T3Sheets.ItemSheet item = SheetManager.GetInstance().GetItemSheet(mMission.GetRewardItemSheetId(i));
            mRewards[i].Flush(item, mMission.GetRewardQuantity(i));
        }
    }

    protected virtual void OnButtonClicked()
    {
    }

    public override void Release()
    {
        if (mStateButton != null)
        {
            mStateButton.OnButtonClick = null;
        }
        mStateButton = null;
        mDescriptionLabel = null;
        mDoneObj = null;
        if (mMission != null)
        {
            mMission.mDelegate = null;
        }
        mMission = null;
        mRewards = null;
        base.Release();
    }
}
