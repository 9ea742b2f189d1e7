/*
 * Wraps one dialogue character slot: a head icon, a name label and a speech label found under the
 * given object. A player slot is filled from the user entity when it is built; NPC slots are
 * filled later through SetSpeaker. Say sets the spoken text, and Perform shows or hides the whole
 * slot.
 */
using System.Text;
using FenteDex;
using T3Sheets;
using UnityEngine;

internal class UIChar
{
    private GameObject mObj;
    private SimpleIcon mPhoto;
    private ExUIRichLabel mName;
    private ExUIRichLabel mWords;

    /// <summary>
    /// A single builder shared by all instances; it is emptied (Length = 0) before each name is
    /// formatted.
    /// </summary>
    private static StringBuilder mStrBuilder = new StringBuilder(32);

    public UIChar(GameObject obj, bool isPlayer = false)
    {
        mObj = obj;
        // A SimpleIcon is added to the "head" child here, not looked up.
        mPhoto = ObjectCommon.AddChildComponent<SimpleIcon>(mObj, "head");
        mName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mObj, "l_name");
        mWords = ObjectCommon.GetChildComponent<ExUIRichLabel>(mObj, "l1");

        if (isPlayer)
        {
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user == null)
            {
                // Without a user entity, the player slot's name and icon are left unset.
                return;
            }
            if (mName != null)
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("<S=TextJuQingUSER>{0}</S>", user.GetShortName());
                mName.text = mStrBuilder.ToString();
            }

            if (mPhoto != null)
            {
                mPhoto.SetIcon(user.GetHalfAtlas(), user.GetHalfIcon());
            }
        }
    }

    public void SetSpeaker(NpcSheet npcSheet)
    {

        // A null sheet leaves the current name and icon unchanged.
        if (npcSheet == null)
        {
            return;
        }
        if (mName != null)
        {
            mStrBuilder.Length = 0;
            // The NPC name is wrapped in the TextJuQingNPC style tag, as the player name uses
            // TextJuQingUSER.
            mStrBuilder.AppendFormat("<S=TextJuQingNPC>{0}</S>", npcSheet.mShortName());
            mName.text = mStrBuilder.ToString();
        }

		if (mPhoto != null)
        {
            mPhoto.SetIcon(npcSheet.mHalfAtals, npcSheet.mHalfIcon);
        }
    }

    public void Say(string content)
    {
        // Text is written only when the l1 label was found.
        if (mWords != null)
        {
            mWords.text = content;
        }
    }

    /// <summary>
    /// 运行
    /// </summary>
    /// <param name="perform">运行标志</param>
    public void Perform(bool perform)
    {
        // Only toggles the root object's active state; labels and icon keep their content.
        if (mObj != null)
        {
            mObj.SetActive(perform);
        }
    }
}// class UIChar
