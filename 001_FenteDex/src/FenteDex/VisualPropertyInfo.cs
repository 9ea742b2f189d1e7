/*
 * Turns packed 64-bit visual property values into mesh, colour and item choices for a character.
 * Each UpdateVP overload lays the ulong over an explicit-layout union to read byte or ushort
 * fields, compares new with old, resolves sheets through VisualSlotManager and SheetManager, and
 * stores the results in properties. Outside a create, changes are announced through
 * OnChangeWeaponInfo and OnChangeEquipmentInfo, which are called directly and so must be assigned
 * beforehand; OnUpdateShowInfo fires at the end of a create in UpdateVPC. Helmet and hair share
 * Head: a helmet mesh overrides hair, and when no helmet sheet is found Head returns to hair.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Common;
using T3Sheets;

namespace FenteDex
{
    public class VisualPropertyInfo
    {
        public delegate void UpdateShowInfo();
        public UpdateShowInfo OnUpdateShowInfo;

        public delegate void ChangeEquipmentInfo(string partName, string modelName, string[] colorName);
        public ChangeEquipmentInfo OnChangeEquipmentInfo;

        public delegate void ChangeWeaponInfo(ItemSheet itemSheet, ItemSheet.S_StaticFX fx);
        public  ChangeWeaponInfo OnChangeWeaponInfo;
        /// <summary>
        /// Bit 0 of WeaponRight, set in UpdateVPA.
        /// </summary>
        private bool mWeaponFootShow = false;

        public string Face { get; set; }
        public string[] FaceColor { get; set; }
        public string Accessory { get; set; }
        public string AccessoryColor { get; set; }
        public string Clothe { get; set; }
        public string[] ClotheColor { get; set; }
        public string Eyelid { get; set; }
        public string EyelidColor { get; set; }
        public ItemSheet AttachItemSheet { get; set; }
        public string HelMet { get; set; }
        public string[] HelMetColor { get; set; }

        public string Hair { get; set; }
        public string[] HairColor { get; set; }

        public string Head { get; set; }
        public string[] HeadColor { get; set; }
        public ItemSheet.S_StaticFX FX
        {
            get;
            set;
        }
        public bool GetFootShow() { return mWeaponFootShow; }

        public string DefaultClothe;
        public string[] DefaultClotheColor;

        /// <summary>
        /// Sets the default and the current clothing together. A null colour leaves both colour
        /// arrays as they were.
        /// </summary>
        public void SetDefaultClothe(string clothe, string clotheColor)
        {
            DefaultClothe = clothe;
            Clothe = clothe;
            if (clotheColor == null) return;
            int arrayLen = 1;
            if (arrayLen > 0)
            {
                DefaultClotheColor = new string[arrayLen];
                DefaultClotheColor[0] = clotheColor;
                ClotheColor = new string[arrayLen];
                ClotheColor[0] = clotheColor;
            }
        }
        /// <summary>
        /// Both DefaultClotheColor and ClotheColor end up holding the caller's array itself. An
        /// empty array leaves the colours unchanged.
        /// </summary>
        public void SetDefaultClothe(string clothe, string[] clotheColor)
        {
            DefaultClothe = clothe;
            Clothe = clothe;
            if (clotheColor == null) return;
            int arrayLen = clotheColor.Length;
            if (arrayLen > 0)
            {
                DefaultClotheColor = new string[arrayLen];
                DefaultClotheColor = clotheColor;
                ClotheColor = new string[arrayLen];
                ClotheColor = clotheColor;
            }
        }
        public void SetDefaultWeapon(ItemSheet itemSheet)
        {
            AttachItemSheet = itemSheet;
        }

        public void UpdateVPA(EntityCL characterEntity,ulong newVPValue,ulong oldVPValue,bool create)
        {
            UnionVPA newVP = new UnionVPA();
            UnionVPA oldVP = new UnionVPA();
            newVP.VProperty64 = newVPValue;
            oldVP.VProperty64 = oldVPValue;
            UpdateVPA(newVP, oldVP, create);
        }

        public void UpdateVPA(UnionVPA newVP, UnionVPA Oldvp, bool create)
        {
            if ((newVP.WeaponRight != Oldvp.WeaponRight) || create)
            {
                // WeaponRight packs the weapon index above bit 0 and a flag in bit 0; 11 gives
                // weapon 5 with flag 1.
                int newweapon = newVP.WeaponRight >> 1;
                int weaponFootShow = newVP.WeaponRight - (newweapon << 1);
                int oldweapon = Oldvp.WeaponRight >> 1;
                mWeaponFootShow = Convert.ToBoolean(weaponFootShow);

                // A change in the flag bit alone updates mWeaponFootShow without reloading the
                // weapon.
                if (newweapon != oldweapon || create)
                {
                    uint sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.RIGHT_HAND_SLOT, (ushort)newweapon);
                    ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(sheetID);
                    if (sheet != null)
                    {
                        AttachItemSheet = sheet;
                        FX = sheet.GetFX();
                    }
                    else
                    {
                        AttachItemSheet = null;
                    }
                    if (!create)
                    {
                        OnChangeWeaponInfo(AttachItemSheet, FX);
                    }
                }
            }

            // The left hand also writes AttachItemSheet, so when both hands change, the left-hand
            // sheet is the one kept. On create it is also read when the right hand left
            // AttachItemSheet null.
            if (newVP.WeaponLeft != Oldvp.WeaponLeft|| (AttachItemSheet == null&&create))
             {
                uint sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.LEFT_HAND_SLOT, newVP.WeaponLeft);
                ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(sheetID);
                if (sheet != null)
                {
                    AttachItemSheet = sheet;
                    FX = sheet.GetFX();
                }
                else
                {
                    AttachItemSheet = null;
                }
                if (!create)
                {
                    OnChangeWeaponInfo(AttachItemSheet, FX);
                }
            }

            if (newVP.Clothe != Oldvp.Clothe || create)
            {
                // Clothe packs the index above bit 0, and bit 0 picks the fashion slot over the
                // chest slot; 7 gives index 3 from the fashion slot.
                int newClothe = newVP.Clothe >> 1;
                int showFx = newVP.Clothe - (newClothe << 1);

                uint sheetID;
                if (showFx == 1)
                {
                    sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.FASHION_RAIMENT_SLOT, (ushort)newClothe);
                }
                else
                {
                    sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.CHEST_SLOT, (ushort)newClothe);
                }

                ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(sheetID);
                if (sheet != null)
                {
                    Clothe = sheet.mItemMesh;
                    ClotheColor = new string[1] { sheet.mItemColor };
                }
                else
                {
                    // With no sheet, the defaults from SetDefaultClothe come back.
                    Clothe = DefaultClothe;
                    ClotheColor = DefaultClotheColor;
                }
                if (!create)
                {
                    OnChangeEquipmentInfo("body", Clothe, ClotheColor);
                }
            }

            if (newVP.Helmet != Oldvp.Helmet || create)
            {
                int newHelmet = newVP.Helmet >> 1;
                int showFx = newVP.Helmet - (newHelmet << 1);

                uint sheetID;
                if (showFx == 1)
                {
                    sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.FASHION_RAIMENT_SLOT, (ushort)newHelmet);
                }
                else
                {
                    sheetID = Singleton<VisualSlotManager>.GetInstance().GetSheetID(SLOTTYPE.EVisualSlot.HEAD_SLOT, (ushort)newHelmet);
                }

                ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(sheetID);
                if (sheet != null)
                {
                    // A helmet sheet that lacks either mesh or colour changes nothing and fires no
                    // event.
                    if (!String.IsNullOrEmpty(sheet.mItemMesh) && !String.IsNullOrEmpty(sheet.mItemColor))
                    {
                        HelMet = sheet.mItemMesh;
                        HelMetColor = new string[1] { sheet.mItemColor };
                        Head = HelMet;
                        HeadColor = HelMetColor;
                        if (!create)
                        {
                            OnChangeEquipmentInfo("hair", Head, HeadColor);
                        }
                    }
                }
                else
                {
                    // With no helmet sheet, Head shows the hair again.
                    HelMet = null;
                    HelMetColor = null;
                    Head = Hair;
                    HeadColor = HairColor;
                    if (!create)
                    {
                        OnChangeEquipmentInfo("hair", Head, HeadColor);
                    }
                }
            }
        }
        public void UpdateVPB(EntityCL characterEntity, ulong newVPValue, ulong oldVPValue, bool create = false)
        {
            // Only the Role byte is read, and only player entities are updated; create has no
            // effect here.
            PlayerEntity pe = characterEntity as PlayerEntity;
            UnionVPB newVP = new UnionVPB();
            UnionVPB oldVP = new UnionVPB();
            newVP.VProperty64 = newVPValue;
            oldVP.VProperty64 = oldVPValue;
            if (pe != null)
            {
                pe.mPlayerRole = (Common.ERole)newVP.Role;
            }
        }
        public void UpdateVPC(UnionVPC newVP, UnionVPC Oldvp, bool create=false)
        {
            // Race selects the character sheet, and Sex with the Face and Hair bytes picks meshes
            // from its race class. A missing sheet or race class leaves everything unchanged.
            CharacterSheet sheet = SheetManager.GetInstance().GetSheetByRace((Common.ERace)(newVP.Race));
            if (sheet == null) return;

            RaceClass race = sheet.raceClass;
            if (race == null) return;


            MeshClass meshClass = race.getMesh((Sex)newVP.Sex, Body.Face, newVP.Face);
            if (meshClass != null)
            {
                Face = meshClass.MeshName;
                FaceColor = new string[1] { meshClass.Texture };
            }

            meshClass = race.getMesh((Sex)newVP.Sex, Body.Hair, newVP.Hair);
            if (meshClass != null)
            {
                Hair = meshClass.MeshName;
                HairColor = new string[1] { meshClass.Texture };
                // Hair goes into Head only while no helmet mesh is set, but the hair event fires
                // in either case.
                if (String.IsNullOrEmpty(HelMet))
                {
                    Head = Hair;
                    HeadColor = HairColor;
                }
                if (!create)
                {
                    OnChangeEquipmentInfo("hair", Head, HeadColor);
                }
            }

            // The per-part events are skipped on create; this single callback takes their place.
            if (OnUpdateShowInfo != null && create)
            {
                OnUpdateShowInfo();
            }
        }
        public void UpdateVPC(EntityCL characterEntity,ulong newVPValue,ulong oldVPValue, bool create = false)
        {
            if (characterEntity == null) return;
            // Returns unless the entity type is Player or has numeric value 0. It also returns
            // when the packed value is unchanged, so a create with equal values does nothing.
            if (characterEntity.GetEntityType() != EntityType.Player && Convert.ToInt32(characterEntity.GetEntityType()) != 0) return;
            if (newVPValue == oldVPValue) return;

            PlayerEntity player = (PlayerEntity)characterEntity;
            VisualPropertyInfo.UnionVPC newVP = new VisualPropertyInfo.UnionVPC();
            VisualPropertyInfo.UnionVPC Oldvp = new VisualPropertyInfo.UnionVPC();
            newVP.VProperty64 = newVPValue;
            Oldvp.VProperty64 = oldVPValue;

            // Race and sex are copied to the player before the meshes are resolved.
            player.mPlayerRace = (Common.ERace)newVP.Race;
            player.mPlayerSex = (Common.ESex)newVP.Sex;
             UpdateVPC(newVP, Oldvp, create);
        }
        /// <summary>
        /// Each field overlaps VProperty64 at its byte offset, so writing the ulong makes every
        /// field readable in place. Clothe at offset 3 and Helmet at 5 are two-byte values.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size =8)]
        public struct UnionVPA
        {
            [FieldOffset(0)]
            public ulong VProperty64;
            [FieldOffset(0)]
            public ushort WeaponRight;
            [FieldOffset(2)]
            public byte WeaponLeft;
            [FieldOffset(3)]
            public ushort Clothe;
            [FieldOffset(5)]
            public ushort Helmet;
            [FieldOffset(7)]
            public byte Winng;

        }
        [StructLayout(LayoutKind.Explicit, Size = 8)]
        public struct UnionVPB
        {
            [FieldOffset(0)]
            public ulong VProperty64;

            [FieldOffset(0)]
            public byte Role;
        }
        /// <summary>
        /// One byte per field, covering all eight bytes of VProperty64.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 8)]
        public struct UnionVPC
        {
            [FieldOffset(0)]
            public ulong VProperty64;
            [FieldOffset(0)]
            public byte Race;
            [FieldOffset(1)]
            public byte Sex;
            [FieldOffset(2)]
            public byte Face;
            [FieldOffset(3)]
            public byte FaceColor;
            [FieldOffset(4)]
            public byte Accessory;
            [FieldOffset(5)]
            public byte AccessoryColor;
            [FieldOffset(6)]
            public byte Hair;
            [FieldOffset(7)]
            public byte HairColor;
        }
    };
}
