// Stand-in for PostEffectsBase (Unity's standard "Image Effects" assets): base of full-screen effects. It checks that
// the effect can run, builds its material from a shader, and turns the component off when it cannot.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
    protected bool supportHDRTextures = true;
    protected bool supportDX11 = false;
    protected bool isSupported = true;

    public virtual bool CheckResources()
    {
        Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
        return isSupported;
    }

    protected void Start()
    {
        CheckResources();
    }

    public Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
    {
        if (s == null)
        {
            Debug.Log("Missing shader in " + ToString());
            enabled = false;
            return null;
        }
        if (m2Create != null && m2Create.shader == s)
            return m2Create;
        return new Material(s);
    }

    public bool CheckSupport()
    {
        return CheckSupport(false);
    }

    public bool CheckSupport(bool needDepth)
    {
        isSupported = true;
        return true;
    }

    public void ReportAutoDisable()
    {
        Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
    }
}
