/// <summary>
/// 资源文件信息: one file of the resource list (FileList): its path under the data folder, size in
/// bytes and md5.
/// </summary>
public class DataInfo
{
	public string mPath = string.Empty;
	public uint mSize;
	public string mMd5 = string.Empty;
}
