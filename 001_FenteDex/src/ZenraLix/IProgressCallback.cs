/*
 * Maps the progress of nested subtasks onto one overall range. A stack of ranges starts at [0,1];
 * each push narrows the top range to a subrange of it, and GetCropedValue scales a local fraction
 * into the top range.
 */
using System;
using System.Collections.Generic;

namespace ZenraLix
{
    public class IProgressCallback
    {
        private class CropedValues
        {
            public float m_Min;
            public float m_Max;
            public CropedValues(float fmin, float fmax)
            {
                m_Min = fmin;
                m_Max = fmax;
            }
        }
        private List<CropedValues> _CropedValues = new List<CropedValues>();
        public string DisplayString;

        public IProgressCallback()
        {
            CropedValues cropedValues = new CropedValues(0.0f, 1.0f);
            _CropedValues.Add(cropedValues);
        }

        ~IProgressCallback()
        {
        }

        public virtual void Progress(float progressvalue)
        {
        }

        public float GetCropedValue(float Value)
        {
            if (_CropedValues.Count <= 0)
            {
                return 0.0f;
            }
            CropedValues cropedValues = _CropedValues[_CropedValues.Count - 1];
            // Example: after PushCropedValues(0.5,1) and then (0,0.5), the top range is
            // [0.5,0.75], and a value of 0.5 maps to 0.625.
            return Value * (cropedValues.m_Max - cropedValues.m_Min) + cropedValues.m_Min;
        }

        public void PushCropedValues(float fmin, float fmax)
        {
            CropedValues cropedValues = new CropedValues(GetCropedValue(fmin), GetCropedValue(fmax));
            _CropedValues.Add(cropedValues);
        }

        public void PopCropedValues()
        {
            // Popping an empty stack is ignored; popping the base range leaves GetCropedValue
            // returning 0.
            if (_CropedValues.Count <= 0)
            {
                return;
            }
            int CropedValuesindex = (_CropedValues.Count - 1);
            _CropedValues.RemoveAt(CropedValuesindex);
        }
    }
}
