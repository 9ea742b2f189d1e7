using UnityEngine;
using FenteDex;

/// <summary>
/// 游戏装饰物创建类
/// </summary>
public class GameObjectBuilder : Singleton<GameObjectBuilder>
{

}
