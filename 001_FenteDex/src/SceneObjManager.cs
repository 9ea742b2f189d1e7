/*
 * Keeps one shared registry for scene entities. It maps a GameObject's instance ID to the EntityCL
 * it represents, lends and reclaims entity objects from a separate ObjectPool for each EntityType,
 * and caches NPC GameObjects by sheet ID. Link and DeLink maintain the map, CreateEntity and
 * DestroyEntity route to the matching pool by type, and Clear empties only the map.
 */
using System;
using System.Collections.Generic;
using FenteDex;
using UnityEngine;

/// <summary>
/// 游戏中所有游戏对象的管理企类
/// </summary>
public class SceneObjManager : Singleton<SceneObjManager>
{
    /// <summary>
    /// game object到entity映射表
    /// </summary>
    /// <remarks>
    /// key:gameobject的实例编号,value:entity
    /// </remarks>
    private Dictionary<Int32, EntityCL> Object2EntityHashTable;
    /// <summary>
    /// Each EntityType has its own pool, and CreateEntity and DestroyEntity must use the same
    /// switch so an entity returns to the pool it came from.
    /// </summary>
    private ObjectPool mUserPool = new ObjectPool();
    private ObjectPool mPlayerPool = new ObjectPool();
    private ObjectPool mNpcPool = new ObjectPool();
    private ObjectPool mItemPool = new ObjectPool();
    private ObjectPool mSimpleNpcPool = new ObjectPool();
    private ObjectPool mPetPool = new ObjectPool();
    private ObjectPool mFXPool = new ObjectPool();
    /// <summary>
    /// The key is the numeric sheet ID, so each NPC sheet holds at most one cached GameObject.
    /// </summary>
    private Dictionary<uint, GameObject> mNpcGameobjectCache = new Dictionary<uint, GameObject>();

    public SceneObjManager()
    {
        Initialize();
    }

    /// <summary>
    /// The finalizer only drops the map reference; pools and the NPC cache are left as they are.
    /// </summary>
    ~SceneObjManager()
    {
        Object2EntityHashTable = null;

    }

    //初始化所有创建客户端游戏对象的对象池
    public void Initialize()
    {
        // Replaces the map outright, dropping any existing links, then prepares each pool for its
        // concrete entity type.
        Object2EntityHashTable = new Dictionary<int, EntityCL>();

        mUserPool.Initialize(typeof(FenteDex.UserEntity), null, 1, 1);
        mPlayerPool.Initialize(typeof(FenteDex.PlayerEntity), null, 5, 100);
        mNpcPool.Initialize(typeof(FenteDex.NPCEntity), null, 10, 50);
        mItemPool.Initialize(typeof(FenteDex.ItemEntity), null, 10, 100);
        mSimpleNpcPool.Initialize(typeof(FenteDex.SimpleEntity), null, 1, 20);
        mPetPool.Initialize(typeof(PetEntity), null, 5, 100);
        mFXPool.Initialize(typeof(FenteDex.FXEntity), null, 3, 20);

    }

    //将世界上的角色(CharacterCL)与其代表的实体对象(EntityCL)进行关联
    public void Link(GameObject go, EntityCL entity)
    {
        // Dictionary.Add throws ArgumentException if this GameObject is already linked, so DeLink
        // must run before the same object is linked again.
        Object2EntityHashTable.Add(go.GetInstanceID(), entity);
    }

    //解除关联
    public void DeLink(GameObject go)
    {
        // Removing an unlinked object changes nothing and raises no error.
        Object2EntityHashTable.Remove(go.GetInstanceID());
        return;
    }

    //通过GameObject查询EntityCL对象
    public EntityCL GetEntityByGameObject 
        (GameObject go)
    {
        EntityCL entity;
        // If the object is not linked, TryGetValue leaves entity at its default, so the caller
        // receives null.
        Object2EntityHashTable.TryGetValue(go.GetInstanceID(), out entity);
        return entity;
    }

    // 返回当前的对象总数
    public Int32 Count()
    {
        return Object2EntityHashTable.Count;
    }


    #region 增、删、改、查
    //清空当前场景的所有游戏对象
    public void Clear()
    {
        // Only the object-to-entity links are dropped. Rented entities, the pools and the NPC
        // cache are left as they are.
        Object2EntityHashTable.Clear();
    }


    /// <summary>
    /// 从指定对象池中获取一个空闲EntityCL对象
    /// </summary>
    /// <param name="entityType">实体对象类型</param>
    /// <returns>一个空闲的EntityCL对象</returns>
    public EntityCL CreateEntity(EntityType entityType)
    {
        // Each supported type rents from its own pool. An unknown type, or a pooled object that is
        // not an EntityCL, yields null.
        switch (entityType)
        {
            case EntityType.User:
                return mUserPool.RentObject() as EntityCL;
            case EntityType.NPC:
                return mNpcPool.RentObject() as EntityCL;
            case EntityType.Player:
                return mPlayerPool.RentObject() as EntityCL;
            case EntityType.Item:
                return mItemPool.RentObject() as EntityCL;
            case EntityType.SimpleNpc:
                return mSimpleNpcPool.RentObject() as EntityCL;  
            case EntityType.Pet:
                return mPetPool.RentObject() as EntityCL;
            case EntityType.FX:
                return mFXPool.RentObject() as EntityCL;
            default:
                return null;
        }

    }

    /// <summary>
    /// 将实体对象归还给对应的对象池
    /// </summary>
    /// <param name="entity">具体实体对象</param>
    public void DestroyEntity(EntityCL entity)
    {
        // The pool identifies the returned object by its GetHashCode. Entity types without a pool
        // are ignored, so nothing is returned for them.
        switch (entity.GetEntityType())
        {
            case EntityType.User:
                mUserPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.NPC:
                mNpcPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.Player:
                mPlayerPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.Item:
                mItemPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.SimpleNpc:
                mSimpleNpcPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.Pet:
                mPetPool.GiveBackObject(entity.GetHashCode());
                break;
            case EntityType.FX:
                mFXPool.GiveBackObject(entity.GetHashCode());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns null when no GameObject has been cached for this sheet ID.
    /// </summary>
    public GameObject GetCachedNPCGo(T3Sheets.SheetID sheetId)
    {
        GameObject result;
        if (mNpcGameobjectCache.TryGetValue(sheetId.ID, out result))
        {
            return result;
        }
        return null;
    }

    public void AddCachedNPCGo(T3Sheets.SheetID sheetId, GameObject go)
    {
        // Dictionary.Add throws on a sheet ID that is already cached, so callers check
        // GetCachedNPCGo first.
        mNpcGameobjectCache.Add(sheetId.ID, go);
    }
    #endregion
}
