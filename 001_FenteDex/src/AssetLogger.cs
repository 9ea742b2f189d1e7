using System.Collections.Generic;

/// <summary>
/// 资源日志: a record of bundle loads (url and result) kept for diagnosis.
/// </summary>
public class AssetLogger
{
	public List<string> mRecords = new List<string>();
}
