//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAnimationFx.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [AnimationFx]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// PlayDelay is in milliseconds; RepeatMode is an AnimationFxSheet.TRepeatMode value.
	public class DfnAnimationFx : SheetDfn
	{
		/// <summary>
		/// Like the other sheet rows, every field is set by Serial alone and read back through a
		/// getter of the same name.
		/// </summary>
		private string								_PSName;
		/// <summary>
		/// StickMode is a nested record rather than a single value, so it takes up its own run of
		/// fields inside this row's stream.
		/// </summary>
		private DfnStickMode						_StickMode;
		/// <summary>
		/// Held as an int; turning it into the repeat-mode enum is left to the caller, and an
		/// unlisted number casts without error.
		/// </summary>
		private int									_RepeatMode;
		private string								_ScaleFx;
		/// <summary>
		/// HideOnLQDevice is kept as text, and this class does no parsing of it.
		/// </summary>
		private string								_HideOnLQDevice;
		private int									_PlayDelay;
		private double								_TopY;
		private double								_TopZ;
		/// <summary>
		/// The two half-pi counts are whole numbers with no range limit here, so negative or large
		/// counts are kept as read.
		/// </summary>
		private int									_DeltaHalfPiY;
		private int									_DeltaHalfPiZ;
		private int									_HalfCycleCount;
	//---Functions------------------------------------------------------
		public DfnAnimationFx()
		{
		}

		/// <summary>
		/// The nested StickMode is serialised between the name and the repeat mode, so its own
		/// field order is part of this row's layout, and changing DfnStickMode moves every field
		/// after it.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _PSName, true);
			SheetSerialCommon.SerialDfn(ref memStream, ref _StickMode);
			SheetSerialCommon.SerialInt32(ref memStream, ref _RepeatMode);
			SheetSerialCommon.SerialString(ref memStream, ref _ScaleFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HideOnLQDevice, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _PlayDelay);
			SheetSerialCommon.SerialDouble(ref memStream, ref _TopY);
			SheetSerialCommon.SerialDouble(ref memStream, ref _TopZ);
			SheetSerialCommon.SerialInt32(ref memStream, ref _DeltaHalfPiY);
			SheetSerialCommon.SerialInt32(ref memStream, ref _DeltaHalfPiZ);
			SheetSerialCommon.SerialInt32(ref memStream, ref _HalfCycleCount);
		}
		public string								PSName { get { return _PSName; } }
		public DfnStickMode						StickMode { get { return _StickMode; } }
		public int									RepeatMode { get { return _RepeatMode; } }
		public string								ScaleFx { get { return _ScaleFx; } }
		public string								HideOnLQDevice { get { return _HideOnLQDevice; } }
		public int									PlayDelay { get { return _PlayDelay; } }
		public double								TopY { get { return _TopY; } }
		public double								TopZ { get { return _TopZ; } }
		public int									DeltaHalfPiY { get { return _DeltaHalfPiY; } }
		public int									DeltaHalfPiZ { get { return _DeltaHalfPiZ; } }
		public int									HalfCycleCount { get { return _HalfCycleCount; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimationFx

}//T3Sheets
