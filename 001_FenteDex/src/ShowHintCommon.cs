/*
 * Logs notices about missing UI parts.
 */
using UnityEngine;

public static class ShowHintCommon
{
    public static void Warning(string text)
    {
        Debug.LogWarning(text);
    }
}
