/*
 * EntityPos carries a slot byte and two integer coordinates. ActionTargetPos is a position action
 * that copies one in through setValue and serializes slot, X and Y in the same order in both Pack
 * and Unpack.
 */
namespace ZenraLix
{
	public struct EntityPos
	{
		public byte Slot;

		public int XPos;

		public int YPos;

		public void clear()
		{
			Slot = 255;
			XPos = 0;
			YPos = 0;
		}

		public void setValue(byte tmpSlot, int tmpXPos, int tmpYPos)
		{
			Slot = tmpSlot;
			XPos = tmpXPos;
			YPos = tmpYPos;
		}
	}
	internal class ActionTargetPos : Action
	{
		public int XPos;

		public int YPos;

		public ActionTargetPos()
			: base(ActionType.ACTION_POS)
		{
		}

		public override uint Size()
		{
			// 72 is 8 for the slot plus 32 for each coordinate, matching the three fields that
			// Pack writes.
			return 8u + 32u + 32u;
		}

		public override void Pack(ref BitMemStream to)
		{
			to.Serial(ref _Slot);
			to.Serial(ref XPos);
			to.Serial(ref YPos);
		}

		public override void Unpack(ref BitMemStream from)
		{
			from.Serial(ref _Slot);
			from.Serial(ref XPos);
			from.Serial(ref YPos);
		}

		private static Action Create()
		{
			return new ActionTargetPos();
		}

		public void setValue(ref EntityPos entityPos)
		{
			Slot = entityPos.Slot;
			XPos = entityPos.XPos;
			YPos = entityPos.YPos;
		}
	}
}
