/*
 * Holds one string id and its resolved text for a display element, fetching the text from the
 * StringManagerClient singleton as a plain or dynamic string. SetId raises NeedUpdate only when
 * the id actually changes. Both getters overwrite StrText with either the text or a waiting
 * placeholder.
 */
using GalsaTix;

namespace GalsaTix
{
    public class StringText
    {
        private uint mStrId;
        private string mStrText;
        private bool mNeedUpdate;
        public StringText()
        {

        }
        public uint StrId
        {
            get
            {
                return mStrId;
            }
        }

        public void SetId(int strId)
        {
            uint id = (uint)strId;
            if (mStrId == id) return;
            mStrId = id;
            mNeedUpdate = true;
        }

        public string StrText
        {
            get
            {
                return mStrText;
            }
            set
            {
                mStrText = value;
            }
        }
        public bool NeedUpdate
        {
            get
            {
                return mNeedUpdate;
            }
            set
            {
                mNeedUpdate = value;
            }
        }

        public bool GetDynString()
        {
            // The int cast makes ids of 0x80000000 and above negative, so they are rejected
            // without a lookup. NeedUpdate is left for the caller to clear.
            if ((int)mStrId < 0)
                return false;
            bool isValide = StringManagerClient.instance().getDynString(mStrId, ref mStrText);
            return isValide;
        }

        public bool GetString()
        {
            if ((int)mStrId < 0)
                return false;
            return StringManagerClient.instance().getString(mStrId, ref mStrText);
        }
    }
}
