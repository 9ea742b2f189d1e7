/*
 * Keeps pet entities keyed by their particle instance. It supports removal by particle, lookup by
 * the particle's game object, and removal of every entry.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;

public class PetManager : Singleton<PetManager>
{
    private Dictionary<ParticleInstance, PetEntity> mPetManager = null;

    public PetManager()
    {
        mPetManager = new Dictionary<ParticleInstance, PetEntity>();
    }

    /// <summary>
    /// 添加一个宠物到管理器
    /// </summary>
    /// <param name="paticle"></param>
    /// <returns></returns>
    public bool AddPet(ParticleInstance paticle, PetEntity petEntity2)
    {
        return true;
    }

    /// <summary>
    /// 根据宠物特效对象删除一个宠物
    /// </summary>
    /// <param name="paticle"></param>
    /// <returns></returns>
    public bool DelPet(ParticleInstance paticle)
    {
        // 管理器没有初始化
        if (null == mPetManager)
        {
            return false;
        }

        PetEntity entity;

        // 存在这个宠物
        if (mPetManager.TryGetValue(paticle, out entity))
        {
            // 从管理器中删除宠物
            mPetManager.Remove(paticle);
            return true;
        }
        return false;
    }

    public PetEntity GetPetEntity(GameObject particleObj)
    {
        if (null == mPetManager)
        {
            return null;
        }

        foreach (KeyValuePair<ParticleInstance, PetEntity> entity in mPetManager)
        {
            // A linear scan compares each key's InstanceObject by reference and returns the first
            // matching pet.
            if (entity.Key.InstanceObject == particleObj)
            {
                return entity.Value;
            }
        }

        return null;
    }

    public void ClearAll()
    {
        // 遍历所有的宠物
        List<ParticleInstance> keys = new List<ParticleInstance>(mPetManager.Keys);
        foreach (ParticleInstance key in keys)
        {
            DelPet(key);
        }
    }
}
