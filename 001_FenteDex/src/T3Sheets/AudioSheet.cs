/*
 * Parses an audio spec of the form name, optional delay in milliseconds and optional "loop",
 * separated by colons, into a name, a delay in seconds and a loop flag. `Clear` resets all three.
 * `LoadAudioSheet` changes only the parts the string supplies and returns whether the whole string
 * fit that form.
 */
using System;

namespace T3Sheets
{
    public class AudioSheet
    {
        string mAudioName;
        float mDelay; // seconds
        bool mIsLoop;

        public AudioSheet()
        {
            Clear();
        }

        public void Clear()
        {
            mAudioName = string.Empty;
            mDelay = 0.0f;
            mIsLoop = false;
        }

        public bool LoadAudioSheet(string audioSheet)
        {
            if (null == audioSheet)
            {
                return false;
            }

            // An empty spec clears all fields and counts as success.
            if (audioSheet == string.Empty)
            {
                mAudioName = string.Empty;
                mDelay = 0.0f;
                mIsLoop = false;
                return true;
            }

            // For example, "hit:250:loop" gives name "hit", `Delay` 0.25 and `Loop` true, while
            // "hit" alone sets only the name.
            string[] subString = audioSheet.Split(':');
            
            if (null != subString && subString.Length >= 1)
            {
                mAudioName = subString[0];

                if (subString.Length == 1)
                {
                    return true;
                }

                // An empty delay part, as in "hit::loop", means zero delay.
                if (string.Empty == subString[1])
                {
                    mDelay = 0.0f;
                }
                else
                {
                    try
                    {
                        mDelay = Convert.ToSingle(subString[1]);
                        mDelay = mDelay / 1000.0f;
                    }
                    catch(Exception)
                    {
                        // A non-numeric delay fails after the name has already been set.
                        return false;
                    }
                }

                if (subString.Length == 2)
                {
                    return true;
                }

                // A third part other than "" or "loop" (in any letter case) leaves `mIsLoop` as it
                // was.
                if (string.Empty == subString[2])
                {
                    mIsLoop = false;
                }
                else if ("loop" == subString[2].ToLower())
                {
                    mIsLoop = true;
                }

                if (subString.Length == 3)
                {
                    return true;
                }
            }

            // Reached with four or more parts, such as "a:1:loop:x", after all three fields were
            // already updated.
            return false;
        }

        public string AudioName { get { return mAudioName; } }
        public float Delay { get { return mDelay; } }
        public bool Loop { get { return mIsLoop; } }
    }

} //namespace T3Sheets
