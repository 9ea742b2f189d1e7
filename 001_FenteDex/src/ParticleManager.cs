/// <summary>
/// Knows, for each particle effect name, the prefab and the resources it is loaded from.
/// </summary>
public class ParticleManager
{
    private static ParticleManager sInstance;

    private ParticleData mParticleData = new ParticleData();

    public static ParticleManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ParticleManager();
            }
            return sInstance;
        }
    }

    public ParticleResourceData GetParticleResourceData(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return mParticleData.GetData(name);
    }
}
