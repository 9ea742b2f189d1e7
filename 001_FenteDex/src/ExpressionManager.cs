using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;

/// <summary>
/// 聊天表情: the expression table maps a typed code to an icon, which PhraseExpressions turns into
/// an image tag of the rich-text labels; the default phrases are the quick chat sentences.
/// Both files are lists in the XML form of the other language configs.
/// </summary>
public class ExpressionManager : FenteDex.Singleton<ExpressionManager>
{
    public class Expression
    {
        public string mKey = null;
        public string mAtlas = null;
        public string mSprite = null;
    }

    private const string ImageTagFormat = "<I=1,30,30>#{0}:{1}</I>";

    private List<Expression> mExpressions = new List<Expression>();
    private List<string> mDefaultPhrases = new List<string>();
    private StringBuilder mStrBuilder = new StringBuilder(256);

    public ExpressionManager()
    {
    }

    public void Init()
    {
        Clear();
    }

    public void Clear()
    {
        mExpressions.Clear();
        mDefaultPhrases.Clear();
    }

    public void Load(byte[] expressionText, byte[] defaultPhrasesText)
    {
        if (expressionText != null)
        {
            string xml = Encoding.UTF8.GetString(expressionText);
            List<Expression> expressions = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<Expression>>(xml);
            if (expressions != null)
            {
                mExpressions = expressions;
            }
        }
        if (defaultPhrasesText != null)
        {
            string xml = Encoding.UTF8.GetString(defaultPhrasesText);
            List<string> phrases = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<string>>(xml);
            if (phrases != null)
            {
                mDefaultPhrases = phrases;
            }
        }
    }

    /// <summary>
    /// 把文字中的表情代码替换成图片
    /// </summary>
    public void PhraseExpressions(ref string str)
    {
        if (string.IsNullOrEmpty(str) || mExpressions.Count == 0)
        {
            return;
        }
        mStrBuilder.Length = 0;
        mStrBuilder.Append(str);
        for (int i = 0; i < mExpressions.Count; ++i)
        {
            Expression exp = mExpressions[i];
            if (string.IsNullOrEmpty(exp.mKey))
            {
                continue;
            }
            mStrBuilder.Replace(exp.mKey, string.Format(ImageTagFormat, exp.mAtlas, exp.mSprite));
        }
        str = mStrBuilder.ToString();
    }
}
