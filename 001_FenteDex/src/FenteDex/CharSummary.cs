/*
 * One character of the account as CONNECTION:USER_CHARS lists it (and as CONNECTION:CREATE_CHAR
 * sends a new one). Serial reads, in this order: role id, slot, name, sheet id, level, main land,
 * then the three 64-bit visual property words A, B and C.
 */
using System;
using ZenraLix;

namespace FenteDex
{
    public class CharSummary
    {
        public uint RoleID;
        public byte CharacterSlot;
        public string Name = string.Empty;
        public uint SheetID;
        public uint Level;
        public uint MainLand;
        public VisualPropertyInfo.UnionVPA VisualPropA;
        public VisualPropertyInfo.UnionVPB VisualPropB;
        public VisualPropertyInfo.UnionVPC VisualPropC;

        // Set on the client when the list holds a role id the previous list did not.
        public bool IsNewPlayer;

        public CharSummary()
        {
        }

        public void Serial(ref BitMemStream stream)
        {
            stream.Serial(ref RoleID);
            stream.Serial(ref CharacterSlot);
            stream.Serial(ref Name);
            stream.Serial(ref SheetID);
            stream.Serial(ref Level);
            stream.Serial(ref MainLand);
            stream.SerialUInt64(ref VisualPropA.VProperty64);
            stream.SerialUInt64(ref VisualPropB.VProperty64);
            stream.SerialUInt64(ref VisualPropC.VProperty64);
        }
    }
}
