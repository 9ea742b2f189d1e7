/*
 * Collects debug output hooks in one static class: events for messages, warnings and errors, a
 * grade flag and a log file path. It also holds a bitmask that decides which DebugMoment messages
 * reach the Unity console, plus a helper that pushes a localized prompt through the client event
 * system.
 */
namespace Common
{
	using System;
	using System.IO;
	using UnityEngine;


	/// <summary>
	/// 用于统一管理debug信息的输出。
	/// </summary>
	public static class DebugLog
	{
        static StreamWriter LogFileWriter;

        static string FileName;
		

		/// <summary>
		/// 日志显示标记
		/// 取值类型
		/// 0: 显示所有日志
		/// 其它值：显示所取的值和此值“与”为非0的项的日志
		/// 说明：此值由外部设置，游戏结束前一直有效
		/// </summary>
		public static int ShowLogGrade = 0;


		public delegate void LogInfoHandle(System.Object message);

		/// <summary>
		/// 消息
		/// </summary>
		public static event LogInfoHandle LogInfoEvent;

		public delegate void LogErrorHandle(System.Object message);

		/// <summary>
		/// 错误
		/// </summary>
		public static event LogErrorHandle LogErrorEvent;

		public delegate void LogWarningHandle(System.Object message);

		/// <summary>
		/// 警告
		/// </summary>
		public static event LogWarningHandle LogWarningEvent;


		/// <summary>
		/// 创建日志文件
		/// </summary>
		/// <param name="filePath">文件路径</param>
		/// <returns>返回日志文件指针</returns>
		static StreamWriter CreateLogFile(string filePath)
		{
			// Stores the path and creates a log directory relative to the working directory;
			// CreateDirectory does nothing if the directory already exists. It returns the static
			// LogFileWriter field as it is.
			FileName = filePath;
			

			System.IO.Directory.CreateDirectory("log");

            return LogFileWriter;
		}

        private static void OutputLog(System.Object message)
        {
        }

		/// <summary>
		/// 输出Debug信息
		/// </summary>
		/// <param name="message">信息内容</param>
		public static void Log(System.Object message)
		{
		}

		/// <summary>
		/// 输出警告信息
		/// </summary>
		/// <param name="message">警告信息</param>
		public static void LogWarning(System.Object message)
		{
		}

		/// <summary>
		/// 输出错误提示
		/// </summary>
		/// <param name="message">错误信息</param>
		public static void LogError(System.Object message)
		{
		}


        //==================================================
        /// Desc:直接将信息挤到console上
        public static void DebugMoment(System.Object message, DebugMonmentType type = DebugMonmentType.None)
        {
            // Prints only when type is not None and its value shares a bit with
            // DebugMonmentFilter, so the default filter of 0 prints nothing. With filter 6, a type
            // worth 2 prints.
            int filter = (int)type;
            if (type == DebugMonmentType.None || (DebugMonmentFilter & filter) == 0)
            {
                return;
            }
            UnityEngine.Debug.Log(string.Format("Push Message:{0} at {1}", message, Time.time));
            return;
        }

        public static int DebugMonmentFilter = 0;

        public static void ThrowProgressingFunction()
        {
            // Queues a GEUIPromptMsgShow event with the Info type, a false flag and the
            // ProgressingFunc text. Nothing happens if no event can be created.
            ClientEvent _ce = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
            if (_ce != null)
            {
                _ce.SetID(Common.GameEventID.GEUIPromptMsgShow);
                _ce.AddParameter(PromptUIType.Info);
                _ce.AddParameter(false);
                _ce.AddParameter(GalsaTix.StringManagerParser.instance().GetStaticStringVal("ProgressingFunc"));
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(_ce);
            }
        }
	}
}
