/*
 * Post-processing effect that blits the camera image through an overlay shader, using the
 * blendMode value as the pass index. In AlphaBlend mode, Update pulses intensity between 0 and 1
 * in steps of 0.1, reversing at each end.
 */
using UnityEngine;

public class ScreenBlendModes : PostEffectsBase
{
    public enum SceneBlendTypes : int
    {
        Additive = 0,
        AlphaBlend = 1,
    };

    public SceneBlendTypes blendMode;
    public float intensity = 1.0f;

    public Texture2D texture;

    // Screen.
    public Shader overlayShader;
    private Material overlayMaterial;

    bool mIsLose = false;
    public override bool CheckResources()
    {
        CheckSupport(false);
        overlayMaterial = CheckShaderAndCreateMaterial(overlayShader, overlayMaterial);

        if (!isSupported)
            ReportAutoDisable();

        return isSupported;
    }
    float mDeltaTime = 0;
    float mUpdateTime = 0.05f;
    private void Update()
    {
        // Throttles updates to at most one step per 0.05 seconds of real time. mDeltaTime advances
        // only in AlphaBlend mode, so in Additive mode intensity stays fixed.
        if (Time.realtimeSinceStartup - mDeltaTime < mUpdateTime)
        {
            return;
        }
        if (blendMode == SceneBlendTypes.AlphaBlend)
        {
            if (mIsLose)
                intensity += 0.1f;
            else
                intensity -= 0.1f;
            // Each direction takes about ten steps, roughly 0.5 seconds, before clamping and
            // reversing.
            if (intensity > 1)
            {
                intensity = 1;
                mIsLose = false;
            }
            else if (intensity < 0)
            {
                intensity = 0;
                mIsLose = true;
            }
            mDeltaTime = Time.realtimeSinceStartup;
        }
    }
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // When shaders are unsupported, the image is passed through unchanged.
        if (!CheckResources())
        {
            Graphics.Blit(source, destination);
            return;
        }

        {
            if (overlayMaterial != null)
            {
                overlayMaterial.SetFloat("_Intensity", intensity);
                overlayMaterial.SetTexture("_Overlay", texture);
                // The enum value selects the shader pass: 0 for Additive and 1 for AlphaBlend.
                Graphics.Blit(source, destination, overlayMaterial, (int)blendMode);
            }
        }
    }
}
