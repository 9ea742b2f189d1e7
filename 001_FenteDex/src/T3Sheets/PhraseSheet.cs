/*
 * A skill ("sphrase" sheet): the bricks it is made of, by brick sheet name. The first brick is the
 * root brick, which carries the skill's id and level.
 */
using System.Collections.Generic;
using ZenraLix;

namespace T3Sheets
{
    public class PhraseSheet : EntitySheet
    {
        private DfnPhrase m2Phrase = new DfnPhrase();
        private List<string> _Bricks = new List<string>();

        public PhraseSheet()
        {
        }

        public override bool Serial(ref MemStream memStream)
        {
            m2Phrase.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        /// <summary>
        /// The row holds a fixed number of brick slots; only the filled ones are kept, in order.
        /// </summary>
        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Sphrase;
            _Bricks.Clear();
            if (m2Phrase.Bricks != null)
            {
                for (int i = 0; i < m2Phrase.Bricks.Length; i++)
                {
                    if (!string.IsNullOrEmpty(m2Phrase.Bricks[i]))
                    {
                        _Bricks.Add(m2Phrase.Bricks[i]);
                    }
                }
            }
            return true;
        }

        public List<string> Bricks
        {
            get { return _Bricks; }
        }

        public string GetRootBrickName()
        {
            if (_Bricks.Count <= 0)
            {
                return string.Empty;
            }
            return _Bricks[0];
        }
    }
}
