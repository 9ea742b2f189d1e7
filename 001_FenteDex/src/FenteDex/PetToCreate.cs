/*
 * Pairs a pet id with a sheet id. The parameterless constructor zeroes both, the other constructor
 * stores the given values, and both properties can be changed freely afterwards.
 */
using System;

namespace FenteDex
{
    class PetToCreate
    {
        private UInt64 id;
        private uint sheetId;

        public PetToCreate()
        {
            id = 0;
            sheetId = 0;
        }

        public PetToCreate(UInt64 id , uint sheetId)
        {
            this.id = id;
            this.sheetId = sheetId;
        }

        public UInt64 Id
        {
            get { return id; }
            set { id = value;}
        }

        public uint SheetId
        {
            get { return sheetId; }
            set { sheetId = value;  }
        }
    }
}
