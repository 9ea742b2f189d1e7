/*
 * Plain data: a name, a prefab string and resource strings.
 */
using System.Collections.Generic;

public class ParticleResourceData
{
    public string mName = string.Empty;
    public string mParticlePrefab = string.Empty;
    public List<string> mParticleResources = new List<string>();
}
