/*
 * Drives inventory start-up from a temporary GameObject: each frame it advances InventoriesManager
 * by one step, and on each GEInventoryInitFinished event it checks both managers. Once
 * InventoriesManager is done it starts InventoryManagerEx.CoroutineInit, which pushes
 * GEInventoryInitFinished again when it ends. On that event both managers report finished, so the
 * handler unregisters and destroys its own object.
 */
using Common;
using UnityEngine;
using FenteDex;

public class InventoryInitEngine : MonoBehaviour
{
    public InventoryInitEngine()
    {
    }
    
    void Awake()
    {
        FenteDex.RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEInventoryInitFinished, OnInventoryInitFinished);
    }

    void Update()
    {
        InventoriesManager.instance.NextInitialization();
    }

    private void OnInventoryInitFinished(ClientEvent eve)
    {
        // The coroutine only starts once InventoriesManager is finished; an event that arrives
        // earlier, while both are unfinished, does nothing.
        if (!Singleton<InventoryManagerEx>.GetInstance().IsInitFinished() && InventoriesManager.instance.IsInitFinished())
        {
            StartCoroutine(Singleton<InventoryManagerEx>.GetInstance().CoroutineInit());
        }
        else
        {
            if (Singleton<InventoryManagerEx>.GetInstance().IsInitFinished() && InventoriesManager.instance.IsInitFinished())
            {
                FenteDex.RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEInventoryInitFinished, OnInventoryInitFinished);
                Destroy(this.gameObject);
            }
        }
    }
}
