using Common;

namespace FenteDex
{
    /// <summary>
    /// One characteristic of the user (constitution, energy ...) with its current value.
    /// </summary>
    public class Characteristic
    {
        public delegate void CharacteristicChanged(Characteristic characteristic);

        public CharacteristicsType type = CharacteristicsType.NB_Characteristic;
        public int value;

        public Characteristic()
        {
        }

        public Characteristic(CharacteristicsType t)
        {
            type = t;
        }
    }
}
