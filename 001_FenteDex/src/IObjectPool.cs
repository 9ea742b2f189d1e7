using System;

/// <summary>
/// 对象池池面板被收缩时执行的回调
/// </summary>
public delegate void CallBackObjPool();

/// <summary>
/// 对象池接口
/// </summary>
public interface IObjectPool
{
    /// <summary>
    /// 对象池池面板被收缩时会引发此事件
    /// </summary>
    event CallBackObjPool PoolShrinked;

    /// <summary>
    /// 当对象池中所维护的对象多于对象池所能维护的对象总数时，会引发此事件；
    /// </summary>
    event CallBackObjPool MemoryUseOut;

    /// <summary>
    /// 初始化对象池，并设置对象池中所包含对象的最大个数与最小个数;minNum与maxNum若为负数或为零，则将将使用默认值
    /// </summary>
    /// <param name="objType">对象池所要维护的对象的类型</param>
    /// <param name="cArgs">维护的对象类型的构造函数的参数</param>
    /// <param name="minNum">对象池维护的对象的最小个数</param>
    /// <param name="maxNum">对象池维护的对象的最大个数</param>
    /// <returns>True表示初始化成功; False表示初始化失败</returns>
    bool Initialize(Type objType,object[] cArgs,int minNum,int maxNum);

    /// <summary>
    /// 从对象池租借一个对象
    /// </summary>
    /// <returns>被租借的对象</returns>
    object RentObject();

    /// <summary>
    /// 归还对象池从其租借的对象
    /// </summary>
    /// <param name="objHashCode">被归还对象的HashCode, 如果对象池超过最大对象个数后，调用此函数将释放此对象</param>
    void GiveBackObject(int objHashCode);


    /// <summary>
    /// 释放对象池所维护的资源。当对象池不再使用时，必须调用此函数
    /// </summary>
    void Dispose();

    /// <summary>
    /// 对象池所能维护的最小对象个数
    /// </summary>
    int MinObjCount { get; }

    /// <summary>
    /// 对象池所能维护的最大对象个数
    /// </summary>
    int MaxObjCount { get; }

    /// <summary>
    /// 对象池当前所维护的对象的个数
    /// </summary>
    int CurObjCount { get; }

    /// <summary>
    /// 对象池中当前空闲的对象个数
    /// </summary>
    int IdleObjCount { get; }
}
