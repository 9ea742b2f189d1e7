/*
 * On start, collisions are turned off between the User, SPC and Monster layers pairwise, so these
 * three layers pass through each other.
 */
using UnityEngine;
using FenteDex;

/// <summary>
/// 管理所有物理相关的事情。
/// 目前包括：
/// （1）怪物和目标之间的碰撞问题。
/// </summary>
public class MainPhysics: MonoBehaviour
{
    void Start()
    {
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("User"), LayerMask.NameToLayer("SPC"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("User"), LayerMask.NameToLayer("Monster"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("SPC"), LayerMask.NameToLayer("Monster"), true);
    }
}
