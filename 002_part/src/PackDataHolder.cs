/*
 * A Unity asset that stores up to twenty name and object pairs. Names are kept in order in
 * nameList, and each object sits in the numbered field that matches its name's position. SetObject
 * appends a pair, GetObjectByName finds an object through the position of its name, and
 * GetObjectByIndex reads a position directly. Clear empties both sides together, so list and
 * fields stay in step as long as pairs are added only through SetObject.
 */
using UnityEngine;
using System.Collections.Generic;

// 游戏对象
public class PackDataHolder : ScriptableObject 
{
	/// <summary>
	/// Position i in this list names the object held in field objecti. The getters below need it to
	/// be non-null, though SetObject checks for null.
	/// </summary>
	public List<string>		nameList;
	
	public Object			object0;
	public Object			object1;
	public Object			object2;
	public Object			object3;
	public Object			object4;
	public Object			object5;
	public Object			object6;
	public Object			object7;
	public Object			object8;
	public Object			object9;
	public Object			object10;
	public Object			object11;
	public Object			object12;
	public Object			object13;
	public Object			object14;
	public Object			object15;
	public Object			object16;
	public Object			object17;
	public Object			object18;
	public Object			object19;

	/// <summary>
	/// Empties the list in place rather than replacing it, so later SetObject calls still succeed.
	/// A null list stays null, and SetObject then keeps returning false.
	/// </summary>
	public void Clear()
	{
		if(nameList != null)
		{
			nameList.Clear();
		}
		object0 = null;
		object1 = null;
		object2 = null;
		object3 = null;
		object4 = null;
		object5 = null;
		object6 = null;
		object7 = null;
		object8 = null;
		object9 = null;
		object10 = null;
		object11 = null;
		object12 = null;
		object13 = null;
		object14 = null;
		object15 = null;
		object16 = null;
		object17 = null;
		object18 = null;
		object19 = null;
	}
	public bool SetObject(string name, Object obj)
	{
		// Rejects the pair without changing anything when the list is missing or all twenty slots
		// are in use.
		if(nameList == null || nameList.Count >= 20)
		{
			return false;
		}
		
		// 找到名字记录，记录和Object成对出现，记录维持一直的数目
		nameList.Add(name);
		
		// Count minus one is the position the name just took, so the object lands in the matching
		// slot; a third pair goes to object2.
		switch(nameList.Count - 1)
		{
			case 0: object0 = obj; break;
			case 1: object1 = obj; break;
			case 2: object2 = obj; break;
			case 3: object3 = obj; break;
			case 4: object4 = obj; break;
			case 5: object5 = obj; break;
			case 6: object6 = obj; break;
			case 7: object7 = obj; break;
			case 8: object8 = obj; break;
			case 9: object9 = obj; break;
			case 10: object10 = obj; break;
			case 11: object11 = obj; break;
			case 12: object12 = obj; break;
			case 13: object13 = obj; break;
			case 14: object14 = obj; break;
			case 15: object15 = obj; break;
			case 16: object16 = obj; break;
			case 17: object17 = obj; break;
			case 18: object18 = obj; break;
			case 19: object19 = obj; break;
		}
		return true;
	}
	
	public Object	GetObjectByName(string name)
	{
		// The linear search stops at the first equal name, so with a duplicate name the earlier
		// pair wins; i ends at Count when nothing matches.
		int i = 0;
		for(i = 0;i < nameList.Count;i ++)
		{
			if(nameList[i] == name)
			{
				break;
			}
		}
		if(i >= nameList.Count)
		{
			return null;
		}
		
		Object obj = null;
		switch(i)
		{
			case 0: obj = object0; break;
			case 1: obj = object1; break;
			case 2: obj = object2; break;
			case 3: obj = object3; break;
			case 4: obj = object4; break;
			case 5: obj = object5; break;
			case 6: obj = object6; break;
			case 7: obj = object7; break;
			case 8: obj = object8; break;
			case 9: obj = object9; break;
			case 10: obj = object10; break;
			case 11: obj = object11; break;
			case 12: obj = object12; break;
			case 13: obj = object13; break;
			case 14: obj = object14; break;
			case 15: obj = object15; break;
			case 16: obj = object16; break;
			case 17: obj = object17; break;
			case 18: obj = object18; break;
			case 19: obj = object19; break;
		}
		return obj;
	}
	public Object	GetObjectByIndex(int index)
	{
		// A negative index passes this check but matches no case below, so it also returns null.
		if(index >= nameList.Count)
		{
			return null;
		}
		
		Object obj = null;
		switch(index)
		{
			case 0: obj = object0; break;
			case 1: obj = object1; break;
			case 2: obj = object2; break;
			case 3: obj = object3; break;
			case 4: obj = object4; break;
			case 5: obj = object5; break;
			case 6: obj = object6; break;
			case 7: obj = object7; break;
			case 8: obj = object8; break;
			case 9: obj = object9; break;
			case 10: obj = object10; break;
			case 11: obj = object11; break;
			case 12: obj = object12; break;
			case 13: obj = object13; break;
			case 14: obj = object14; break;
			case 15: obj = object15; break;
			case 16: obj = object16; break;
			case 17: obj = object17; break;
			case 18: obj = object18; break;
			case 19: obj = object19; break;
		}
		return obj;
	}
}
