/*
 * Reacts to a changed database node by reading its TIME and MAX_TIME leaves from the DBRoot
 * singleton and passing both 32-bit values to whoever subscribed to OnUpdateChanges.
 */
using UnityEngine;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// 监测CDTIME节点数据变化脚本
    /// </summary>
    public class CDTimeDBObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int time, int maxTime);
        public UpdateChanges OnUpdateChanges; //当监测到值改变时 ，可通过这个通知绑定的观察者改变 

        /// <summary>
        /// 当有监测放进来，update这里会及时更新
        /// </summary>
        public override void Update(int node)
        {
            DBRoot dDBRoot = RSingleton<DBRoot>.GetInstance();
            int nChangerNode = dDBRoot.FindLeaf(node, "TIME");
            int nMaxTimeNode = dDBRoot.FindLeaf(node, "MAX_TIME");

            // With no subscriber the leaf lookups still run, but the values are discarded.
            if (OnUpdateChanges != null)
                OnUpdateChanges(dDBRoot.GetValue32(nChangerNode), dDBRoot.GetValue32(nMaxTimeNode));
        }
    }

}
