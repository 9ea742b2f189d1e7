/*
 * Drives one row of a question list. The row shows a question's ask time and, when its tab is
 * clicked, passes the question and reply text to a shared static handler. The selected tab is
 * static across all rows, so clicking one row releases the tab pressed in any other row.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;  // IEnumerator
using FenteDex;
using GalsaTix;

class UIQuestion : EXUIListItemTest
{
    private ExUITab mQuestionItem;
    private UILabel textLable;
    static private ExUITab mCurrentSelectdTab = null;
    public delegate void OnChange(string name,string text);
    public static OnChange onChangeDelegate = null;
    private QuestionListResult.question mAnswer;

    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mQuestionItem = ObjectCommon.GetChildComponent<ExUITab>(obj, "b1");
        if (mQuestionItem != null)
        {
           mQuestionItem.OnClickHandler = OnTabClicked;
        }
        textLable = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
    }

    public void setData(QuestionListResult.question answer)
    {
        // Null data is ignored and the row keeps its previous question.
        if (answer==null)
        {
            return;
        }

        if (mQuestionItem != null)
        {
            mQuestionItem.pressed = false;
        }
        
        mAnswer = answer;
        if (textLable!=null)
        {
            // The last two characters of askTime are cut off for display, so askTime must be at
            // least two characters long or Substring throws.
            textLable.text = answer.askTime.Substring(0,mAnswer.askTime.Length-2);
        }
    }

    public void OnTabClicked()
    {
        if (mCurrentSelectdTab != null )
        {
            if ( mCurrentSelectdTab.isPressed)
            {
                mCurrentSelectdTab.pressed = false;
            }
        }
        mCurrentSelectdTab = mQuestionItem;
        if (onChangeDelegate != null)
        {
            // mAnswer is read without a check, so setData must have run first. An empty answerText
            // means no reply yet, and the localized GMNOREPLY text is sent instead.
            string r1 = mAnswer.askTime.Substring(0, mAnswer.askTime.Length - 2) + "\n" + mAnswer.questionText;
            string r2 = string.Empty;
            if (mAnswer.answerText!=string.Empty)
            {
                r2 = mAnswer.answerTime.Substring(0,mAnswer.answerTime.Length-2)+"\n"+mAnswer.answerText;
            }
            else
            {
                r2 = StringManagerParser.instance().GetStaticStringVal("GMNOREPLY");
            }

            onChangeDelegate(r1, r2);
        }
    }

    public  override void Release()
    {
        base.Release();
        mQuestionItem = null;
        textLable.text = string.Empty;
    }
}
