using System;
using System.Security.Cryptography;
using System.Text;
using Common;
using UnityEngine;

/// <summary>
/// 客户端公用函数: debug log, rich-text colouring of names by quality class (<S=TipNameLv1..5>)
/// and of amounts by whether they are enough (<S=TextDecrease> when not), an error box for broken
/// resources, and the lower-case hex MD5 used to sign web requests.
/// </summary>
public static class ClientCommon
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void DrawStrWithColor(ref string str, TItemClass itemClass)
    {
        str = string.Format("<S=TipNameLv{0}>{1}</S>", (int)itemClass + 1, str);
    }

    // Quality of a magic-weapon sheet, coloured like the item class of the same rank.
    public static void DrawStrWithColor(ref string str, Quality quality)
    {
        DrawStrWithColor(ref str, (TItemClass)(quality - 1));
    }

    public static void DrawStrWithEnable(ref string str, bool enable)
    {
        if (!enable)
            str = string.Format("<S=TextDecrease>{0}</S>", str);
    }

    public static void ClientMessageBox(string msg)
    {
        Debug.LogError(msg);
        SystemMessageBox.ShowCancel("Error", msg, "OK", null);
    }

    public static string MakeMD5(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; ++i)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
