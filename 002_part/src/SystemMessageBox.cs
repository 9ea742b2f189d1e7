/*
 * Static wrappers that forward straight to native iOS code for alert dialogs, an activity
 * indicator, and directory copies done synchronously or asynchronously. Button handlers are passed
 * as delegate name strings, not C# callbacks, so how they are reached is left to the native side.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SystemMessageBox
{
	#region define extern func
	//显示系统消息box，只带"取消"按钮
	[DllImport("__Internal", EntryPoint="showMessageBoxCancel")]
	private static extern void showMessageBoxCancel(string title, string message, string button, string cancelDelegate);
	
	//显示系统消息box，"取消"按钮，和另一个按钮
	[DllImport("__Internal", EntryPoint="showMessageBoxCancelAndOther")]
	private static extern void showMessageBoxCancelAndOther(string title, string message, string button, string other, string cancelDelegate, string otherDelegate);
	
	//启动游戏等待框
	[DllImport("__Internal", EntryPoint="startPlayActivityIndicator")]
	private static extern void startPlayActivityIndicator(string message);
	
	//停止游戏等待框
	[DllImport("__Internal", EntryPoint="stopPlayActivityIndicator")]
	private static extern void stopPlayActivityIndicator();
	
	//拷贝目录文件到目标目录
	[DllImport("__Internal", EntryPoint="copyDirectory")]
	private static extern int copyDirectory(string fromDir, string toDir);
	
	//异步拷贝目录文件到目标目录
	[DllImport("__Internal", EntryPoint="copyDirectoryAsync")]
	private static extern int copyDirectoryAsync(string fromDir, string toDir, string message);
	#endregion
	
    public SystemMessageBox()
    {
    }
    
    #region interface
	/// <summary>
	/// cancelDelegate is just a string handed to native code; nothing here checks that it names a
	/// real handler.
	/// </summary>
	public static void ShowCancel(string title, string message, string button, string cancelDelegate)
	{
	    showMessageBoxCancel(title, message, button, cancelDelegate);
	}
	
	public static void ShowCancelAndOther(string title, string message, string button, string other, string cancelDelegate, string otherDelegate)
	{
		showMessageBoxCancelAndOther(title, message, button, other, cancelDelegate, otherDelegate);
	}
	
	/// <summary>
	/// Start and stop are separate native calls with no counting here, so each
	/// ShowActivityIndicator needs a matching StopActivityIndicator.
	/// </summary>
	public static void ShowActivityIndicator(string message)
	{
		startPlayActivityIndicator(message);
	}

	public static void StopActivityIndicator()
	{
		stopPlayActivityIndicator();
	}
	
	/// <summary>
	/// The int that copyDirectory returns is dropped, so callers get no status from this wrapper or
	/// from CopyDirectoryAsync.
	/// </summary>
	public static void CopyDirectory(string src, string dest)
	{
		copyDirectory(src, dest);
	}
	
	public static void CopyDirectoryAsync(string fromDir, string toDir, string message)
	{
		copyDirectoryAsync(fromDir, toDir, message);
	}
    #endregion   
}
