using System;
using Common;

namespace FenteDex
{
    /// <summary>
    /// The user's battle properties, read from CHARACTER_INFO:BATTLE_PROPERTYn:VALUE (n is the
    /// BattlePropertyType); the observing is in UserValueManager.
    /// </summary>
    public class BattlePropertyManager : UserValueManager<BattleProperty>
    {
        public BattlePropertyManager()
            : base("BATTLE_PROPERTY{0}", (int)BattlePropertyType.NB_BattleProperty,
                i => new BattleProperty((BattlePropertyType)i), (p, v) => p.value = v)
        {
        }

        public BattleProperty GetUserBattleProperty(BattlePropertyType type)
        {
            return Get((int)type);
        }

        public void RegisterCallback(BattleProperty.DelegateUpdateChanges callback)
        {
            Register(callback == null ? null : new Action<BattleProperty>(callback));
        }
    }
}
