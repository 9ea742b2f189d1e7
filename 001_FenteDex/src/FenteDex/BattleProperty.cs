using Common;

namespace FenteDex
{
    /// <summary>
    /// One battle property of the user (attack, defence ...) with its current value.
    /// </summary>
    public class BattleProperty
    {
        public delegate void DelegateUpdateChanges(BattleProperty battleProperty);

        public BattlePropertyType type = BattlePropertyType.UnKnow;
        public int value;

        public BattleProperty()
        {
        }

        public BattleProperty(BattlePropertyType t)
        {
            type = t;
        }
    }
}
