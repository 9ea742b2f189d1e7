namespace ZenraLix
{
    /// <summary>
    /// The position of an entity slot: Position holds x, y and z as 32-bit ints, then one bit
    /// says whether the entity is indoors.
    /// </summary>
    public class ActionPosition : ContinuousAction
    {
        public int[] Position = new int[3];
        public bool Interior;

        public ActionPosition()
            : base(ACTION_POSITION_CODE)
        {
        }

        public override uint Size()
        {
            return 32u * 3u + 1u;
        }

        public override void Reset()
        {
            Position[0] = 0;
            Position[1] = 0;
            Position[2] = 0;
            Interior = false;
        }

        public override void Pack(ref BitMemStream to)
        {
            to.Serial(ref Position[0]);
            to.Serial(ref Position[1]);
            to.Serial(ref Position[2]);
            to.Serial(ref Interior);
        }

        public override void Unpack(ref BitMemStream from)
        {
            from.Serial(ref Position[0]);
            from.Serial(ref Position[1]);
            from.Serial(ref Position[2]);
            from.Serial(ref Interior);
        }
    }
}
