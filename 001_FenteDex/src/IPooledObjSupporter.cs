using System;

/// <summary>
/// 可被对象池维护的对象实现的基本接口
/// </summary>
public interface IPooledObjSupporter : IDisposable
{
    /// <summary>
    /// 将对象进行清空并恢复到初始状态
    /// </summary>
    void Reset();
}
