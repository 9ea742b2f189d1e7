/*
 * Keeps the loot list received from a gamble message, keyed by sheet ID. Serial reads a count and
 * that many sheet ID and quantity pairs, merging them into the existing list rather than replacing
 * it. A count of zero clears the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using ZenraLix;

public class GambleManager
{
	private List<SlootItem> lootList;

	public GambleManager() {
		lootList = new List<SlootItem> ();
	}

	/// <summary>
	/// Example: list {(10,2)} and message {(10,5),(11,1)} give {(10,5),(11,1)}; sheet IDs missing
	/// from the message keep their old entries.
	/// </summary>
	public void Serial(ref BitMemStream stream)
	{
		uint size = 0;
		stream.Serial (ref size);

		if (size == 0) {
			lootList.Clear();
			return;
		}

		for (uint i = 0; i < size; ++i) {
			uint sheetId = 0;
			int quantity = 0;
			bool isFoundSame = false;
			stream.Serial (ref sheetId);
			stream.Serial (ref quantity);
			SlootItem item = new SlootItem (sheetId, quantity);
			// Matching by sheet ID updates the quantity in place, so a sheet ID repeated within
			// one message ends with its last quantity.
			for (int j = 0; j < lootList.Count; ++j) {
				if (sheetId == lootList[j].getSheetId()) {
					lootList[j].setQuantity(quantity);
					isFoundSame = true;
					break;
				}
			}
			if (!isFoundSame)
				lootList.Add (item);
		}
	}

	public List<SlootItem> getLootList() {
		return lootList;
	}
}

/// <summary>
/// Holds a loot entry's sheet ID and quantity, and can be reset with clear.
/// </summary>
public class SlootItem {
	private uint sheetId;
	private int quantity;

	public SlootItem() {
		sheetId = 0;
		quantity = 0;
	}

	public SlootItem(uint sheetId, int quantity) {
		this.sheetId = sheetId;
		this.quantity = quantity;
	}

	public void clear() {
		sheetId = 0;
		quantity = 0;
	}

	public uint getSheetId() {
		return sheetId;
	}

	public int getQuantity() {
		return quantity;
	}

	public void setSheetId(uint newValue) {
		sheetId = newValue;
	}

	public void setQuantity(int newValue) {
		quantity = newValue;
	}
}
