/*
 * Draws a software cursor. ShowCursor or ShowDragCursor hides the system cursor and loads a
 * texture from Resources. OnGUI then paints that texture at the mouse on every GUI pass, until
 * hiding clears the texture and restores the system cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class CursorManager : MonoBehaviour
{
  public enum CursorType
  {
    Cursor_Normal = 0,
    Cursor_Attack = 1,
    Cursor_Drag = 2,
    Cursor_Pick = 3,

    Cursor_Count
  }
  private static CursorManager mInst = null;
  public static CursorManager instance
  {
    get
    {
      return mInst;
    }
  }
  public void SetCursor(string path)
  {
    mCursor = Resources.Load(path) as Texture;
  }

  public void SetCursor(CursorType type)
  {
    // Only the four types filled in Awake have paths. Cursor_Count has no entry.
    string path = mCursors[type];
    mCursor = Resources.Load(path) as Texture;
  }

  void Awake()
  {
    mInst = this;
    mCursors[CursorType.Cursor_Normal] = "Cursor/cursor_normal";
    mCursors[CursorType.Cursor_Attack] = "Cursor/mouse_attack";
    mCursors[CursorType.Cursor_Drag] = "Cursor/cursor_drag";
    mCursors[CursorType.Cursor_Pick] = "Cursor/cursor_normal";
  }
  void OnGUI()
  {
    if (mCursor != null)
    {
      Vector3 pos = Input.mousePosition;
      // GUI space has y growing downward while mousePosition has y growing upward, hence
      // Screen.height minus y. The texture is drawn at 32 by 32 with its top-left corner at the
      // mouse point.
      Rect rc = new Rect(pos.x, Screen.height - pos.y, 32, 32);
      GUI.DrawTexture(rc, mCursor);
    }
  }

  public void ShowDragCursor(bool val)
  {
    if (val)
    {
      Screen.showCursor = false;
      SetCursor(CursorType.Cursor_Drag);
    }
    else
    {
      Screen.showCursor = true;
      mCursor = null;
    }

  }
  public void ShowCursor(CursorType type, bool show)
  {
    if (show)
    {
      Screen.showCursor = false;
      SetCursor(type);
    }
    else
    {
      Screen.showCursor = true;
      mCursor = null;
    }

  }

  Texture mCursor;
  Dictionary<CursorType, string> mCursors = new Dictionary<CursorType, string>();
}
