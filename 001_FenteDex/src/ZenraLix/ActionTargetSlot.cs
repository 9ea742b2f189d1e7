/*
 * A slot-targeting action that serializes the slot and then TargetType with a width of 2. Size
 * returns 10, which is the slot's 8 plus those 2.
 */
namespace ZenraLix
{
	internal class ActionTargetSlot : Action
	{
		public uint TargetType;

		public ActionTargetSlot()
			: base(ActionType.ACTION_TARGETSLOT)
		{
		}

		public override void Unpack(ref BitMemStream from)
		{
			from.Serial(ref _Slot);
			from.Serial(ref TargetType, 2u, true);
		}

		public override uint Size()
		{
			return 2 + 8u;
		}

		private static Action Create()
		{
			return new ActionTargetSlot();
		}

		public override void Pack(ref BitMemStream to)
		{
			to.Serial(ref _Slot);
			to.Serial(ref TargetType, 2u, true);
		}
	}
}
