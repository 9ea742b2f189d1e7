/*
 * Shows picked-up items flying into the bag. AddPickInfoToList takes an item lying in the scene;
 * PlayPickToBagFx takes an item sheet and a screen point. The item's icon appears there on the
 * chat HUD window and moves to its bag button ("t_things") in FlyTime seconds, then disappears.
 */
using UnityEngine;
using FenteDex;
using T3Sheets;

/// <summary>
/// Keeps no state besides its constants; each call builds its own icon object, and that object
/// destroys itself when its flight ends.
/// </summary>
public class PanelFxManager : Singleton<PanelFxManager>
{
    public const float FlyTime = 0.8f;
    public const float IconSize = 48f;
    public const string HudWindowName = "PCh_Chat";
    public const string BagButtonName = "t_things";

    public void AddPickInfoToList(EntityCL entity)
    {
        // Returns silently without a sheet id or a main camera, since the item's screen point
        // cannot be found.
        if (entity == null || entity.getSheetID() == null || Camera.main == null)
        {
            return;
        }

        ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(entity.getSheetID().GetSheetID());
        Vector3 screenPos = Camera.main.WorldToScreenPoint(entity.GetPosition());
        // Z is zeroed so the later ScreenToWorldPoint on the UI camera takes no depth from the
        // scene camera.
        screenPos.z = 0f;
        PlayPickToBagFx(sheet, screenPos);
    }

    public void PlayPickToBagFx(ItemSheet sheet, Vector3 screenPos)
    {
        if (sheet == null || GameUICursor.instance == null || GameUICursor.instance.uiCamera == null)
        {
            return;
        }

        GameUIPanelBase hud = GameUIManager.instance.GetWindow(HudWindowName);
        // No flight is started when the chat HUD is missing or inactive, because the icon is
        // parented to it.
        if (hud == null || !hud.gameObject.activeInHierarchy)
        {
            return;
        }

        GameObject bagButton = ObjectCommon.GetChild(hud.gameObject, BagButtonName, true);
        if (bagButton == null)
        {
            return;
        }

        GameObject go = NGUITools.AddChild(hud.gameObject);
        go.name = "PickToBagFx";
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.pivot = UIWidget.Pivot.Center;
        sprite.depth = 100;
        UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(sheet.m_Atlas, sprite, null);
        // Without an atlas the sprite gets no image but still flies and is still destroyed at the
        // end.
        if (atlas != null)
        {
            sprite.atlas = atlas;
            sprite.spriteName = sheet.m_Icon;
        }
        go.transform.localScale = new Vector3(IconSize, IconSize, 1f);

        Vector3 world = GameUICursor.instance.uiCamera.ScreenToWorldPoint(screenPos);
        // Start and end are converted into the HUD's local space because TweenPosition moves
        // localPosition; both use z -10 so the icon keeps one depth while it flies.
        Vector3 start = hud.transform.InverseTransformPoint(world);
        start.z = -10f;
        go.transform.localPosition = start;

        Vector3 end = hud.transform.InverseTransformPoint(bagButton.transform.position);
        end.z = start.z;
        TweenPosition tween = TweenPosition.Begin(go, FlyTime, end);
        tween.onFinished = OnFlyFinished;
    }

    private void OnFlyFinished(UITweener tween)
    {
        if (tween != null)
        {
            // The tween sits on the icon object itself, so destroying its gameObject removes the
            // icon.
            Object.Destroy(tween.gameObject);
        }
    }
}
