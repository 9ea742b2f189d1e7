using System.Collections.Generic;
using FenteDex;
using T3Sheets;

/// <summary>
/// A special effect the server puts on an entity (by its dataset id): each parameter of its sheet
/// names a particle effect, which plays on the entity, hung on it, until Stop. One SpecialEffect is
/// built per sheet and shared (GetBuiledSpecialEffect); it keeps the effects it plays per entity.
/// </summary>
public class SpecialEffect
{
    private static Dictionary<SpecialEffectSheet, SpecialEffect> sBuiltEffects = new Dictionary<SpecialEffectSheet, SpecialEffect>();

    private List<string> mFxNames = new List<string>();
    private Dictionary<uint, List<ParticleInstance>> mPlaying = new Dictionary<uint, List<ParticleInstance>>();

    public SpecialEffect()
    {
    }

    /// <summary>
    /// The effect built for sheet, built now if it was not yet; null for no sheet.
    /// </summary>
    public static SpecialEffect GetBuiledSpecialEffect(SpecialEffectSheet sheet)
    {
        if (sheet == null)
        {
            return null;
        }
        SpecialEffect effect = null;
        if (!sBuiltEffects.TryGetValue(sheet, out effect))
        {
            effect = new SpecialEffect();
            effect.Init(sheet);
            sBuiltEffects.Add(sheet, effect);
        }
        return effect;
    }

    public void Init(SpecialEffectSheet sheet)
    {
        mFxNames.Clear();
        if (sheet == null || sheet.GetEffectParamList() == null)
        {
            return;
        }
        mFxNames.AddRange(sheet.GetEffectParamList());
    }

    /// <summary>
    /// Plays the effect on the entity with this dataset id, anew if it already plays there.
    /// </summary>
    public void Play(uint datasetId)
    {
        EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntityByDatasetId(datasetId);
        if (entity == null)
        {
            return;
        }
        Stop(datasetId);
        List<ParticleInstance> fxs = new List<ParticleInstance>();
        for (int i = 0; i < mFxNames.Count; i++)
        {
            ParticleInstance fx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mFxNames[i], entity.GetPosition());
            if (fx == null)
            {
                continue;
            }
            if (entity.GetInstance() != null)
            {
                fx.Parent(entity.GetInstance().GetTransform());
            }
            fx.Play();
            fxs.Add(fx);
        }
        mPlaying[datasetId] = fxs;
    }

    public void Stop(uint datasetId)
    {
        List<ParticleInstance> fxs = null;
        if (!mPlaying.TryGetValue(datasetId, out fxs))
        {
            return;
        }
        mPlaying.Remove(datasetId);
        for (int i = 0; i < fxs.Count; i++)
        {
            fxs[i].Parent(null);
            Singleton<FxManager>.GetInstance().AddFX(fxs[i], 0.0f);
        }
    }
}
