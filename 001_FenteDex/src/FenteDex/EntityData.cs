namespace FenteDex
{
    /// <summary>
    /// Link from an owner to a client-side object entity: the entity's slot in EntityManager's
    /// object list (0xff when none).
    /// </summary>
    public class EntityData
    {
        public int mSlotID = 0xff;

        public EntityData()
        {
        }

        public void Reset()
        {
            mSlotID = 0xff;
        }
    }
}
