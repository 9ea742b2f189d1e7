/// <summary>
/// 资源类型: what a ResourceData entry points at.
/// </summary>
public enum ResourceType
{
	Unknown = 0,
	Prefab,
	Texture,
	Material,
	Audio,
	Text,
}
