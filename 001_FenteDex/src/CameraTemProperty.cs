using System.IO;

/// <summary>
/// Flat copy of a CameraRenderProperty (head, half and full framing: position, rotation,
/// projection kind, orthographic size) that the editor tool writes to a .dat file with Save.
/// </summary>
public class CameraTemProperty
{
    public float HeadCameraPosX;
    public float HeadCameraPosY;
    public float HeadCameraPosZ;
    public float HeadCameraRotX;
    public float HeadCameraRotY;
    public float HeadCameraRotZ;
    public float HeadCameraRotW;
    public bool HeadCameraIsProjection;
    public float HeadCameraOrthoGraphicSize;

    public float HalfCameraPosX;
    public float HalfCameraPosY;
    public float HalfCameraPosZ;
    public float HalfCameraRotX;
    public float HalfCameraRotY;
    public float HalfCameraRotZ;
    public float HalfCameraRotW;
    public bool HalfCameraIsProjection;
    public float HalfCameraOrthoGraphicSize;

    public float FullCameraPosX;
    public float FullCameraPosY;
    public float FullCameraPosZ;
    public float FullCameraRotX;
    public float FullCameraRotY;
    public float FullCameraRotZ;
    public float FullCameraRotW;
    public bool FullCameraIsProjection;
    public float FullCameraOrthoGraphicSize;

    /// <summary>
    /// Writes the fields in declaration order (head, half, full), little-endian, with a
    /// BinaryWriter; an existing file is replaced.
    /// </summary>
    public void Save(string path)
    {
        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            WriteFraming(writer, HeadCameraPosX, HeadCameraPosY, HeadCameraPosZ, HeadCameraRotX, HeadCameraRotY, HeadCameraRotZ, HeadCameraRotW, HeadCameraIsProjection, HeadCameraOrthoGraphicSize);
            WriteFraming(writer, HalfCameraPosX, HalfCameraPosY, HalfCameraPosZ, HalfCameraRotX, HalfCameraRotY, HalfCameraRotZ, HalfCameraRotW, HalfCameraIsProjection, HalfCameraOrthoGraphicSize);
            WriteFraming(writer, FullCameraPosX, FullCameraPosY, FullCameraPosZ, FullCameraRotX, FullCameraRotY, FullCameraRotZ, FullCameraRotW, FullCameraIsProjection, FullCameraOrthoGraphicSize);
        }
    }

    private static void WriteFraming(BinaryWriter writer, float px, float py, float pz, float rx, float ry, float rz, float rw, bool isProjection, float orthoSize)
    {
        writer.Write(px);
        writer.Write(py);
        writer.Write(pz);
        writer.Write(rx);
        writer.Write(ry);
        writer.Write(rz);
        writer.Write(rw);
        writer.Write(isProjection);
        writer.Write(orthoSize);
    }
}
