/*
 * Client node of the visual property tree. Left and Right are the base's VPA and VPB children seen
 * as client nodes; _Value is the node itself, whose BranchHasPayload flag the decoder reads into.
 * DecodeDiscreetProperties reads one presence bit for this node, then either hands a leaf's
 * property index to the decoder held in SlotContext or walks both children in order.
 */
namespace ZenraLix
{
    public class TVPNodeClient : TVPNodeBase
    {
        /// <summary>
        /// Slot being decoded; DecodeProperties fills it before walking the discrete subtree.
        /// </summary>
        public class TSlotContext
        {
            public DecodeProperties DecodePro;
            public byte Slot;
            public uint Timestamp;
        }

        public static TSlotContext SlotContext = new TSlotContext();

        /// <summary>
        /// Most target slots kept for one entity (four words of eight slots).
        /// </summary>
        public static ushort MaxShownTargetNum = 32;

        public TVPNodeClient()
            : base()
        {
        }

        public TVPNodeClient Left
        {
            get { return VPA as TVPNodeClient; }
        }

        public TVPNodeClient Right
        {
            get { return VPB as TVPNodeClient; }
        }

        public TVPNodeBase _Value
        {
            get { return this; }
        }

        public void DecodeDiscreetProperties(ref BitMemStream msgin)
        {
            msgin.SerialBit(ref BranchHasPayload);
            if (!BranchHasPayload)
                return;

            if (isLeaf())
            {
                SlotContext.DecodePro.DecodeDiscreetProperty(ref msgin, PropIndex);
                return;
            }

            if (Left != null)
                Left.DecodeDiscreetProperties(ref msgin);
            if (Right != null)
                Right.DecodeDiscreetProperties(ref msgin);
        }
    }
}
