/*
 * Holds the values describing one pet: id, sheet id, hatch time left, state, score, a play flag
 * and level. Every property is a plain get and set with no checks. The constructor starts every
 * field at zero or false, with the state set to UnKnow.
 */
using System;
using Common;

namespace FenteDex
{
    class PetInfo
    {
        private UInt64 petId;
        private uint petSheetId;
        private float petHatchTimeLeft ;
        private PetState petState ;
        private uint petScore;
        private bool isCanPlay;
        private uint petLevel;

        public PetInfo()
        {
            petId = 0;
             petSheetId = 0;
            // Set through the property rather than the field, which has the same effect here.
            PetHatchTimeLeft = 0;
            petState = PetState.UnKnow ;
            petScore = 0;
            isCanPlay = false;
            petLevel = 0;
        }

        public UInt64 PetId
        {
            get{return petId;}
            set { petId = value; }
        }

        public uint PetSheetId
        {
            get { return petSheetId; }
            set { petSheetId = value; }
        }

        public float PetHatchTimeLeft
        {
            get { return petHatchTimeLeft; }
            set { petHatchTimeLeft = value; }
        }

        public PetState PetState
        {
            get { return petState; }
            set { petState = value; }
        }

        public uint PetScore
        {
            get{return petScore;}
            set { petScore = value; }
        }

        public bool IsCanPlay
        {
            get { return isCanPlay; }
            set { isCanPlay = value; }
        }

        public uint PetLevel
        {
            get { return petLevel;}
            set { petLevel = value; }
        }
    }
}
