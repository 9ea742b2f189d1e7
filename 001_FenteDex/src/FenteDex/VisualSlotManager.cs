/*
 * Holds, for each visual slot, a list of index and sheet ID pairs read from a binary stream, and
 * answers which sheet ID sits at a given index in a slot. Load reads an outer count of lists, then
 * for each list a count of elements, each serialized as Index followed by SheetId. Lists are
 * appended in order, so a slot's enum value is its list's position.
 */
using System.Collections.Generic;
using ZenraLix;

namespace FenteDex
{
    public class Element
    {
        public uint Index;
        public uint SheetId;

        public Element() { }

        public void Serial(ref MemStream S)
        {
            S.Serial(ref Index);
            S.Serial(ref SheetId);
        }
    }

    public class VisualSlotManager : Singleton<VisualSlotManager>
    {
        private List<List<Element>> VisualSlot = new List<List<Element>>();

        public VisualSlotManager()
        {

        }

        /// <summary>
        /// Returns the sheet ID of the first element whose Index matches, or 0 when the slot was
        /// never loaded or has no such index.
        /// </summary>
        public uint GetSheetID(SLOTTYPE.EVisualSlot slot, int index)
        {
            if ((int)slot >= VisualSlot.Count)
            {
                return 0;
            }

            List<Element> emtList = VisualSlot[(int)slot];
            for (int i = 0; i < emtList.Count; i++)
            {
                if (emtList[i].Index == index)
                {
                    return emtList[i].SheetId;
                }
            }

            return 0;
        }

        private void Serial(ref MemStream S, ref List<Element> emtList)
        {
            int nCount = 0;
            S.Serial(ref nCount);
            for (int i = 0; i < nCount; i++)
            {
                Element Elm = new Element();
                Elm.Serial(ref S);
                emtList.Add(Elm);
            }
        }

        /// <summary>
        /// Appends to VisualSlot without clearing it, so a second Load without Clear adds lists
        /// after the earlier ones, and the earlier ones keep answering lookups.
        /// </summary>
        public void Serial(ref MemStream S)
        {
            int nCount = 0;
            S.Serial(ref nCount);
            for (int i = 0; i < nCount; i++)
            {
                List<Element> Ev = new List<Element>();
                Serial(ref S, ref Ev);
                VisualSlot.Add(Ev);
            }
        }

        public void Init()
        {
            Clear();
        }

        public void Clear()
        {
            if (VisualSlot != null)
            {
                VisualSlot.Clear();
            }
        }

        public void Load(byte[] stream, int lengh)
        {
            // Only a null stream or a zero length stops loading; the MemStream spans the whole
            // array.
            if (stream == null || lengh == 0)
            {
                return;
            }

            MemStream S = new MemStream(stream, stream.Length, false);
            S.Move(-4);
            Serial(ref S);
        }
    }
}
