using UnityEngine;

/// <summary>
/// 硬件画质: the quality level in use, 0 (high) .. 2 (low) as chosen in the system settings, and 3
/// on devices with little memory (effects off). The camera's view distance follows the level.
/// </summary>
public static class HardWareQuality
{
    public const int QualityLevel_High = 0;
    public const int QualityLevel_Medium = 1;
    public const int QualityLevel_Low = 2;
    public const int QualityLevel_VeryLow = 3;

    // view distance by level
    private static readonly float[] CameraFarClip = new float[] { 300.0f, 200.0f, 150.0f, 100.0f };

    // level the terrain was last set up for
    public static int mTerrainLevel = QualityLevel_High;

    public static int GetQualityLevel()
    {
        if (SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 512)
            return QualityLevel_VeryLow;

        int level = QualitySettings.GetQualityLevel();
        if (level < QualityLevel_High)
            level = QualityLevel_High;
        if (level > QualityLevel_Low)
            level = QualityLevel_Low;
        return level;
    }

    public static void SetQualityAll()
    {
        SetTerrainQuality();
        SetCameraQuality();
    }

    public static void SetCameraQuality()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;
        cam.farClipPlane = CameraFarClip[GetQualityLevel()];
    }

    public static void SetTerrainQuality()
    {
        mTerrainLevel = GetQualityLevel();
    }
}
