using Common;

namespace T3Sheets
{
    /// <summary>
    /// Area of effect of a skill brick: shape, the two shape elements, the most targets hit and
    /// the shape-dependent extra values BrickSheet derives (for AREA_RECT_C: half width, range).
    /// </summary>
    public struct AOEInfo
    {
        public TAOEType _AoeType;
        public float _Ele01;
        public float _Ele02;
        public int _MaxCnt;
        public float _Other01;
        public int _Other02;
        public float _Other03;
        public float _Other04;
        public float _Other05;

        public void reset()
        {
            _AoeType = TAOEType.Undefine;
            _Ele01 = 0f;
            _Ele02 = 0f;
            _MaxCnt = 0;
            _Other01 = 0f;
            _Other02 = 0;
            _Other03 = 0f;
            _Other04 = 0f;
            _Other05 = 0f;
        }
    }
}
