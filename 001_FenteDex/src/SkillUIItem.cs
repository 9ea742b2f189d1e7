/*
 * Shows a skill phrase as a draggable icon with a hover tooltip. SetSkillIcon stores the phrase,
 * takes its atlas and icon names, then FlushIcon draws them; Clear and icon destruction drop the
 * stored phrase.
 */
using FenteDex;

public class SkillUIItem : UIDragableIcon
{
    public Phrase mPhrase;
    public int mUIIndex = 0;

    protected override void OnIconDestroy()
    {
        mPhrase = null;
        base.OnIconDestroy();
    }

    public void SetSkillIcon(Phrase phrase)
    {
        if (phrase == null)
        {
            return;
        }

        mPhrase = phrase;
        atlasName = phrase.GetSkillAtlas();
        iconName = phrase.GetSkillIcon();

        // When either name is empty, both switch to the same fallback pair, so the atlas and icon
        // always match.
        if (string.Empty == iconName || string.Empty == atlasName)
        {
            atlasName = "moren_circle";
            iconName = "moren_circle";
        }

        FlushIcon();
    }

    public void Clear()
    {
        mPhrase = null;
        ClearResource();
    }

    public void OnItemGameUITooltip(bool show)
    {
        // Any other case hides the tooltip, including when there is no phrase or skill info.
        if (show && mPhrase != null && mPhrase.GetSkillInfo() != null)
        {
            // The skill counts as learned when the manager finds a learned phrase with this skill
            // ID; this changes the tooltip text.
            bool phrase_learned = PhraseManager.GetInstance().GetLearnedPhraseBySkillID(mPhrase.GetSkillInfo().ID)!=null?true:false;
            string text = PhraseManager.GetInstance().GetToolTipText(mPhrase, phrase_learned);
            string text2 = PhraseManager.GetInstance().GetTooltipTopRightText(mPhrase);
            GameUITooltip.ShowTextEx(text, text2, Common.TItemClass.White, null);
        }
        else
        {
            GameUITooltip.HideUITooltip();
        }
    }

}
