/*
 * Kept on a window whose textures and sounds are downloaded apart from it. mMaterials are the
 * window's materials; OnResRefurbish gives them their textures again through
 * mRefurbishMatHandler once the resources are loaded, and OnResRelease takes the textures away so
 * they can be unloaded. GetAudioClip finds a loaded sound by name through mGetAudioClipHandler.
 * UIResourceManager fills both handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelResources : MonoBehaviour
{
    public delegate void RefurbishMatDelegate(Material mat);
    public delegate AudioClip GetAudioClipDelegate(string name);

    public static RefurbishMatDelegate mRefurbishMatHandler = null;
    public static GetAudioClipDelegate mGetAudioClipHandler = null;

    public List<Material> mMaterials = new List<Material>();

    public void OnResRefurbish()
    {
        if (mRefurbishMatHandler == null)
        {
            return;
        }

        for (int i = 0; i < mMaterials.Count; ++i)
        {
            if (mMaterials[i] != null)
            {
                mRefurbishMatHandler(mMaterials[i]);
            }
        }
    }

    public void OnResRelease()
    {
        for (int i = 0; i < mMaterials.Count; ++i)
        {
            if (mMaterials[i] != null)
            {
                mMaterials[i].mainTexture = null;
            }
        }
    }

    public AudioClip GetAudioClip(string name)
    {
        if (mGetAudioClipHandler == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        return mGetAudioClipHandler(name);
    }
}
