/*
 * Routes DebugLog's info, warning and error events to Unity's console and skips null messages.
 * Each OnStart call adds another subscription, so calling it twice prints every message twice.
 */
using UnityEngine;
using Common;

public static class ShowLogInEditor
{
  public static void OnStart()
  {
    DebugLog.LogInfoEvent += ShowLog;
    DebugLog.LogWarningEvent += ShowWarning;
    DebugLog.LogErrorEvent += ShowError;
  }

  private static void ShowLog(object logInfo)
  {
    if (logInfo != null)
      Debug.Log(logInfo);
  }

  private static void ShowError(object logInfo)
  {
    if (logInfo != null)
      Debug.LogError(logInfo);
  }

  private static void ShowWarning(object logInfo)
  {
    if (logInfo != null)
      Debug.LogWarning(logInfo);
  }
};
