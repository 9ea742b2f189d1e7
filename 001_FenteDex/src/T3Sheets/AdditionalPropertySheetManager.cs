/*
 * Keeps a sorted map from additional-property ID to display name, which is filled from
 * DfnAddPropList sheets and read by GetNameByID. Both fill methods walk AddPropList in order and
 * keep the first name seen for an ID, so later sheets or repeated IDs never overwrite an entry. A
 * null sheet or a null list adds nothing.
 */
using System.Collections.Generic;
using FenteDex;
using UnityEngine;
namespace T3Sheets
{
    public class AdditionalPropertySheetManager : Singleton<AdditionalPropertySheetManager>
    {
        SortedDictionary<int, string> _AdditionalPropertyNameMap;
        public AdditionalPropertySheetManager()
        {
            _AdditionalPropertyNameMap = new SortedDictionary<int, string>();
        }

        public void AddListSheetToMap(DfnAddPropList sheet)
        {
            if (null == sheet || null == sheet.AddPropList)
            {
                return;
            }

            int listCount = sheet.AddPropList.Length;
            for (int i = 0; i < listCount; i++)
            {
                DfnItemAddProp temp = sheet.AddPropList[i];
                // ContainsKey guards Add, which would throw on a repeated key; for IDs 5 then 5,
                // only the first ShowName is kept.
                if (!this._AdditionalPropertyNameMap.ContainsKey(temp.ID))
                {
                    this._AdditionalPropertyNameMap.Add(temp.ID, temp.ShowName);
                }
            }
        }

        public void BuildAddPropListMap(DfnAddPropList list)
        {
            if (null == list || null == list.AddPropList)
            {
                return;
            }

            int count = list.AddPropList.Length;
            for (int i = 0; i < count; i++)
            {
                if (!_AdditionalPropertyNameMap.ContainsKey(list.AddPropList[i].ID))
                {
                    _AdditionalPropertyNameMap.Add(list.AddPropList[i].ID, list.AddPropList[i].ShowName);
                }
            }
        }

        public string GetNameByID(int id)
        {
            string name;
            if (_AdditionalPropertyNameMap.TryGetValue(id, out name))
            {
                return name;
            }
            // An unknown ID, or any ID looked up before a sheet has been added, returns an empty
            // string rather than null.
            return string.Empty;
        }
    }
} 
