using System;
using Common;

namespace FenteDex
{
    /// <summary>
    /// The user's characteristics, read from CHARACTER_INFO:CHARACTERISTICSn:VALUE (n is the
    /// CharacteristicsType); the observing is in UserValueManager.
    /// </summary>
    public class CharacteristicsManager : UserValueManager<Characteristic>
    {
        public CharacteristicsManager()
            : base("CHARACTERISTICS{0}", (int)CharacteristicsType.NB_Characteristic,
                i => new Characteristic((CharacteristicsType)i), (c, v) => c.value = v)
        {
        }

        public Characteristic GetCharacteristic(CharacteristicsType type)
        {
            return Get((int)type);
        }

        public void RegisterCallback(Characteristic.CharacteristicChanged callback)
        {
            Register(callback == null ? null : new Action<Characteristic>(callback));
        }
    }
}
