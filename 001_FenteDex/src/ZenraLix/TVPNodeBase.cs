/*
 * Builds and walks a binary tree in which each node has children VPA and VPB and a back link
 * VPParent. BuildTree grows a fixed shape below the node it is called on and stamps property
 * indices onto chosen nodes. The Get...node methods read those nodes back by following fixed
 * VPA/VPB paths. GetPOSITIONnode and GetORIENTATIONnode are relative to the node BuildTree runs
 * on. All other getters are relative to that node's VPB.VPB subtree, which BuildTree calls
 * pSHEETtree.
 */
using System;
using ZenraLix;

namespace ZenraLix
{
    // 用与自定义方式，维护TVPNode的存在
    public class TVPNodeBase
    {
        public TVPNodeBase VPParent;
        public TVPNodeBase VPA;
        public TVPNodeBase VPB;
        public byte PropIndex { get; set; }
        public bool BranchHasPayload;
        public TVPNodeBase()
        {
            VPParent = null;
            VPA = null;
            VPB = null;
            // 255 marks a node with no property. isLeaf treats every other value as a leaf.
            PropIndex = 255;
            BranchHasPayload = false;
        }
        ~TVPNodeBase()
        {
        }
        public bool isRoot()
        {
            return (VPParent == null);
        }

        public bool isLeaf()
        {
            return (PropIndex != 255);
        }

        /// <summary>
        /// Counts the nodes from this one up to the root, including both ends. A root returns 1,
        /// and its child returns 2.
        /// </summary>
        public uint getLevel()
        {
            TVPNodeBase Curr = this; // start from this node
            uint depth = 0;
            do
            {
                depth++;
                Curr = Curr.VPParent;
            } while (Curr != null);
            // until we get to the root
            return depth;

        }
        /// <summary>
        /// Each getter dereferences every step of its path, so all nodes along it must already
        /// exist, or a NullReferenceException is thrown.
        /// </summary>
        public TVPNodeBase GetPOSITIONnode()
        {
            return VPA;
        }
        public TVPNodeBase GetORIENTATIONnode()
        {
            return VPB.VPA;
        }
        public TVPNodeBase GetSHEETnode()
        {
            return VPA.VPA.VPA;
        }
        public TVPNodeBase GetBEHAVIOURnode()
        {
            return VPA.VPA.VPB.VPA;
        }
        public TVPNodeBase GetOWNER_PEOPLEnode()
        {
            return VPA.VPA.VPB.VPB;
        }
        public TVPNodeBase GetNAME_STRING_IDnode()
        {
            return VPA.VPB.VPA.VPA;
        }
        public TVPNodeBase GetCONTEXTUALnode()
        {
            return VPA.VPB.VPA.VPB;
        }
        public TVPNodeBase GetTARGET_LISTnode()
        {
            return VPA.VPB.VPB.VPA;
        }
        public TVPNodeBase GetTARGET_IDnode()
        {
            return VPA.VPB.VPB.VPB.VPA;
        }
        public TVPNodeBase GetMOUSE_POSnode()
        {
            return VPA.VPB.VPB.VPB.VPB;
        }
        public TVPNodeBase GetMODEnode()
        {
            return VPB.VPA.VPA.VPA;
        }
        public TVPNodeBase GetVPAnode()
        {
            return VPB.VPA.VPA.VPB;
        }
        public TVPNodeBase GetBARS_HPnode()
        {
            return VPB.VPA.VPB.VPB.VPA;
        }
        public TVPNodeBase GetBARS_MPnode()
        {
            return VPB.VPA.VPB.VPB.VPB;
        }
        public TVPNodeBase GetVISUAL_FXnode()
        {
            return VPB.VPA.VPB.VPA;
        }
        public TVPNodeBase GetVPBnode()
        {
            return VPB.VPB.VPA.VPA;
        }
        public TVPNodeBase GetVPCnode()
        {
            return VPB.VPB.VPA.VPB.VPA;
        }
        public TVPNodeBase GetEVENT_FACTION_IDnode()
        {
            return VPB.VPB.VPA.VPB.VPB.VPA;
        }
        public TVPNodeBase GetPVP_MODEnode()
        {
            return VPB.VPB.VPA.VPB.VPB.VPB.VPA;
        }
        public TVPNodeBase GetPVP_CLANnode()
        {
            return VPB.VPB.VPA.VPB.VPB.VPB.VPB;
        }
        public TVPNodeBase GetMOUNT_SHEETnode()
        {
            return VPB.VPB.VPB.VPA.VPA;
        }
        public TVPNodeBase GetENTITY_MOUNTED_IDnode()
        {
            return VPB.VPB.VPB.VPA.VPB.VPA;
        }
        public TVPNodeBase GetRIDER_ENTITY_IDnode()
        {
            return VPB.VPB.VPB.VPA.VPB.VPB;
        }
        public TVPNodeBase GetOUTPOST_INFOSnode()
        {
            return VPB.VPB.VPB.VPB.VPA;
        }
        public TVPNodeBase GetGUILD_SYMBOLnode()
        {
            return VPB.VPB.VPB.VPB.VPB.VPA;
        }
        public TVPNodeBase GetGUILD_NAME_IDnode()
        {
            return VPB.VPB.VPB.VPB.VPB.VPB;
        }

        /// <summary>
        /// Order matters here. Each makeChildren call has to create a path before the getter that
        /// walks through it runs.
        /// </summary>
        public UInt32 BuildTree()
        {
            // Root children come first. VPA becomes the position leaf, and VPB is split so that
            // VPB.VPA can hold orientation.
            makeChildren();
            GetPOSITIONnode().PropIndex = 0;
            VPB.makeChildren();
            GetORIENTATIONnode().PropIndex = 3;

            // makeDescendants(3) creates three full levels, 2 + 4 + 8 = 14 nodes. Depth-3 paths
            // such as VPA.VPA.VPA therefore already exist, while deeper ones need the explicit
            // calls that follow.
            TVPNodeBase pSHEETtree = VPB.VPB;
            pSHEETtree.makeDescendants(3);
            pSHEETtree.GetSHEETnode().PropIndex = 4;
            pSHEETtree.VPA.VPA.VPB.makeChildren();
            pSHEETtree.GetBEHAVIOURnode().PropIndex = 5;
            pSHEETtree.GetOWNER_PEOPLEnode().PropIndex = 57;
            pSHEETtree.VPA.VPB.VPA.makeChildren();
            pSHEETtree.GetNAME_STRING_IDnode().PropIndex = 6;
            pSHEETtree.GetCONTEXTUALnode().PropIndex = 16;
            pSHEETtree.VPA.VPB.VPB.makeChildren();
            pSHEETtree.GetTARGET_LISTnode().PropIndex = 19;
            pSHEETtree.VPA.VPB.VPB.VPB.makeChildren();
            pSHEETtree.GetTARGET_IDnode().PropIndex = 7;
            pSHEETtree.GetMOUSE_POSnode().PropIndex = 8;
            pSHEETtree.VPB.VPA.VPA.makeChildren();
            pSHEETtree.GetMODEnode().PropIndex = 9;
            pSHEETtree.GetVPAnode().PropIndex = 10;

            pSHEETtree.VPB.VPA.VPB.makeChildren();
            pSHEETtree.GetVISUAL_FXnode().PropIndex = 53;

            pSHEETtree.VPB.VPA.VPB.VPB.makeChildren();
            pSHEETtree.GetBARS_HPnode().PropIndex = 17; // hp
            pSHEETtree.GetBARS_MPnode().PropIndex = 18; // mp

            pSHEETtree.VPB.VPB.VPA.makeChildren();
            pSHEETtree.GetVPBnode().PropIndex = 11;

            pSHEETtree.VPB.VPB.VPA.VPB.makeChildren();
            pSHEETtree.GetVPCnode().PropIndex = 12;
            pSHEETtree.VPB.VPB.VPA.VPB.VPB.makeChildren();
            pSHEETtree.GetEVENT_FACTION_IDnode().PropIndex = 54;
            pSHEETtree.VPB.VPB.VPA.VPB.VPB.VPB.makeChildren();
            pSHEETtree.GetPVP_MODEnode().PropIndex = 55;
            pSHEETtree.GetPVP_CLANnode().PropIndex = 56;

            pSHEETtree.VPB.VPB.VPB.makeChildren();
            pSHEETtree.VPB.VPB.VPB.VPA.makeChildren();
            pSHEETtree.GetMOUNT_SHEETnode().PropIndex = 13;
            pSHEETtree.VPB.VPB.VPB.VPA.VPB.makeChildren();
            pSHEETtree.GetENTITY_MOUNTED_IDnode().PropIndex = 14;
            pSHEETtree.GetRIDER_ENTITY_IDnode().PropIndex = 15;

            pSHEETtree.VPB.VPB.VPB.VPB.makeChildren();
            pSHEETtree.GetOUTPOST_INFOSnode().PropIndex = 58;

            pSHEETtree.VPB.VPB.VPB.VPB.VPB.makeChildren();
            pSHEETtree.GetGUILD_SYMBOLnode().PropIndex = 51;
            pSHEETtree.GetGUILD_NAME_IDnode().PropIndex = 52;
            // 59 is one more than the highest index assigned above, 58. Not every index below it
            // is used; 1, 2 and 20–50 are never assigned here.
            return 59;
        }

        /// <summary>
        /// Any existing children are replaced, so a subtree already hanging from this node is
        /// detached from it.
        /// </summary>
        public void makeChildren()
        {
            VPA = PropertyTypes.NewNode();
            VPA.VPParent = this;
            VPB = PropertyTypes.NewNode();
            VPB.VPParent = this;
        }
        /// <summary>
        /// Creates a full subtree nbLevels deep. Because makeChildren runs unconditionally, an
        /// nbLevels of 0 or 1 still adds one level.
        /// </summary>
        public void makeDescendants(UInt32 nbLevels)
        {
            makeChildren();
            if (nbLevels > 1)
            {
                VPA.makeDescendants(nbLevels - 1);
                VPB.makeDescendants(nbLevels - 1);
            }
        }
    }
}
