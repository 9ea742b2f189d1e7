/*
 * Keeps the highlighted, darkened and grey copies of atlases that buttons switch to. GetAtals
 * makes a copy of an atlas the first time a kind is asked for: the copy shares the sprites and
 * draws them with its own material, whose shader gives the look (name, when given, replaces the
 * shader name). RemoveAtTexture drops the copies of an atlas whose texture was unloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUIAtlasManager
{
    private static ExUIAtlasManager mInstance = null;

    public static ExUIAtlasManager instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new ExUIAtlasManager();
            }
            return mInstance;
        }
    }

    private static readonly string[] ShaderNames =
    {
        "Unlit/Transparent Colored(HighLight)",
        "Unlit/Transparent Colored(Darkle)",
        "Unlit/Transparent Colored(Gray)",
    };

    private class AtlasCopies
    {
        public UIAtlas[] mCopies = new UIAtlas[ShaderNames.Length];
    }

    private Dictionary<UIAtlas, AtlasCopies> mAtlasMap = new Dictionary<UIAtlas, AtlasCopies>();

    public UIAtlas GetAtals(UIAtlas atlas, AtlasSwitchType type, string name)
    {
        int index = (int)type;
        if (atlas == null || index < 0 || index >= ShaderNames.Length)
        {
            return atlas;
        }

        AtlasCopies copies;
        if (!mAtlasMap.TryGetValue(atlas, out copies))
        {
            copies = new AtlasCopies();
            mAtlasMap[atlas] = copies;
        }

        if (copies.mCopies[index] == null)
        {
            UIAtlas copy = Object.Instantiate(atlas) as UIAtlas;
            if (copy == null)
            {
                return atlas;
            }
            copy.name = atlas.name + "_" + type.ToString();
            if (atlas.spriteMaterial != null)
            {
                Material mat = Object.Instantiate(atlas.spriteMaterial) as Material;
                Shader shader = Shader.Find(string.IsNullOrEmpty(name) ? ShaderNames[index] : name);
                if (mat != null && shader != null)
                {
                    mat.shader = shader;
                }
                copy.spriteMaterial = mat;
            }
            copies.mCopies[index] = copy;
        }
        return copies.mCopies[index];
    }

    public void RemoveAtTexture(Texture texture)
    {
        if (texture == null)
        {
            return;
        }

        List<UIAtlas> removed = new List<UIAtlas>();
        foreach (KeyValuePair<UIAtlas, AtlasCopies> pair in mAtlasMap)
        {
            if (pair.Key == null || pair.Key.texture == texture)
            {
                removed.Add(pair.Key);
                for (int i = 0; i < pair.Value.mCopies.Length; ++i)
                {
                    if (pair.Value.mCopies[i] != null)
                    {
                        Object.Destroy(pair.Value.mCopies[i].gameObject);
                    }
                }
            }
        }

        for (int i = 0; i < removed.Count; ++i)
        {
            mAtlasMap.Remove(removed[i]);
        }
    }
}
