/*
 * Keeps entry counts for branches of the player data tree in static fields, so callers can size
 * loops and buffers without walking the tree each time. The static fields start with built-in
 * defaults. UpdateDbNodeCount replaces them by reading the mCount of named branches in
 * DBXMLManager's RootBranch. Paths are colon-separated branch names, where "-1" stands for the
 * unnamed array-element branch, and GetNodeCount resolves each path by calling GetChildBranch from
 * the root down. The refresh must run while RootBranch is still populated: DBRoot.BuildBranch
 * calls it after building node memory and before clearing RootBranch.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using FenteDex;
using System.Diagnostics;
using System.Xml.Schema;

namespace ZenraLix
{
    /// <summary>
    /// 存储数据库节点的数量
    /// 只有在需要大量读写数据库节点的情况下，才需要更新对应的数量
    /// 将这些数量存起来是为了提高访问速度
    /// 可以用来控制初始化的内存大小
    /// </summary>
    public class DBNodeCount
    {
        /// <summary>
        /// These six are const, so UpdateDbNodeCount never refreshes them; they keep these values
        /// whatever the tree holds.
        /// </summary>
        public const int GROWUP_MISSION_COUNT = 100;
        public const int GROWUP_REWARDS_COUNT = 6;
        public const int VIP_MISSION_COUNT = 20;
        public const int VIP_REWARDS_COUNT = 6;
        public const int RECHARGE_MISSION_COUNT = 50;
        public const int RECHARGE_REWARDS_COUNT = 6;

        /// <summary>
        /// 上下文菜单
        /// 小地图
        /// 一级菜单
        /// </summary>
        public static int TARGET_CONTEXT_MENU_MISSIONS_OPTIONS__COUNT = 8;
        /// <summary>
        /// The static counts from here on are defaults only. UpdateDbNodeCount overwrites every one
        /// from the tree, and a path it cannot find sets the count to 1 rather than keeping the
        /// default.
        /// </summary>
        public static int TARGET_CONTEXT_MENU_TELEPORT_TEXT_COUNT = 8;
        public static int TARGET_CONTEXT_MENU_MISSION_RING__COUNT = 4;

        /// <summary>
        /// modifiers
        /// 玩家角色身上的属性
        /// </summary>
        public static int TARGET_MODIFIERS_BONUS__COUNT = 16;
        public static int TARGET_MODIFIERS_MALUS__COUNT = 16;

        public static int GROUP_MEM_DYN_COUNT = 4;
        public static int GROUP_MEM_DYN_BONUS__COUNT = 16;
        public static int GROUP_MEMBER_COUNT = 4;
        public static int GROUP_APPLYER_COUNT = 4;

        /// <summary>
        /// inventory
        /// 玩家物品栏相关DB信息
        /// </summary>
        public static int INVENTORY_HAND__COUNT = 2;
        public static int INVENTORY_MISSION_BAG__COUNT = 36;
        public static int INVENTORY_BAG__COUNT = 200;
        public static int INVENTORY_EQUIP__COUNT = 23;
        public static int INVENTORY_TEMP__COUNT = 16;
        public static int INVENTORY_BAG_INDEX__COUNT = 200;

        public static int MODIFIERS_BONUS__COUNT = 16;
        public static int MODIFIERS_MALUS__COUNT = 16;

        public static int TRADING_SHOP_COUNT = 3;
        public static int TRADING_SHOP__COUNT = 30;

        /// <summary>
        /// 魔器
        /// key:魔器ID
        /// MAGIC_WEAPON:1  魔器1
        /// MAGIC_WEAPON:2  魔器2
        /// </summary>
        public static int MAGIC_WEAPON__COUNT = 30;
        public static int MAGIC_WEAPON__ATTRIBUTE_COUNT = 2;
        public static int MAGIC_WEAPON__PHRASE_COUNT = 2;

        /// <summary>
        /// 特殊选择任务
        /// CHOOSE_MISSIONS:1  id:1
		/// CHOOSE_MISSIONS:2  id:2
        /// </summary>
        public static int CHOOSE_MISSIONS__COUNT = 8;

        /// <summary>
        /// 所有任务
        /// MISSIONS:1  id:1
        /// key：任务Id
        /// 任务里面有三个分支
        /// 1、TALK:对话分支，NPC对话返回的消息
        /// 2、GOALS:目标分支，主要参数发生变化需要向服务器请求参数
        /// 3、REWARDITEM：任务奖励列表分支，包含任务完成后的奖励相关信息
        /// </summary>
        public static int MISSIONS__COUNT = 15;
        public static int MISSIONS__TALK_COUNT = 6;
        public static int MISSIONS__TALK_DIALOG_COUNT = 3;
        public static int MISSIONS__TALK_DIALOG_ANSWERS_COUNT = 1;
        public static int MISSIONS__GOALS__COUNT = 20;
        public static int MISSIONS__REWARDITEM_COUNT = 6;
        public static int MISSIONS__TARGET_COUNT = 8;
        public static int MISSIONS__HISTO__COUNT = 30;

        /// <summary>
        /// 成就
        /// ACHIEVEMENT: 100   id：100
        /// key：成就Id
        /// 成就中包含一个节点
        /// GOALS:目标参数变化需要向服务器请求数值
        /// </summary>
        public static int ACHIEVEMENT__COUNT = 100;
        public static int ACHIEVEMENT__REWARDS_COUNT = 5;
        public static int ACHIEVEMENT__GOALS__COUNT = 1;

        /// <summary>
        /// 日常任务
        /// 跟成就相同的DB分支
        /// </summary>
        public static int DAILY__COUNT = 15;
        public static int DAILY__REWARDS_COUNT = 2;
        public static int DAILY__GOALS__COUNT = 1;

        /// <summary>
        /// 临时任务
        /// UNACCEPTED_MISSIONS：15   id:15
        /// key：Npc Id
        /// 通过当天日期，如果此时不在对应的条件下就会出现一些临时的任务
        /// 这部分也会带奖励物品，总的任务会带
        /// </summary>
        public static int UNACCEPTED_MISSIONS__COUNT = 15;
        public static int UNACCEPTED_MISSIONS__REWARDITEM_COUNT = 6;

        /// <summary>
        /// 活动
        /// Activity：20   id：20
        /// key：活动Id
        /// 活动中将验证活动任务是否可以进行，以及活动结果的服务器反馈
        /// </summary>
        public static int Activity__COUNT = 20;

        /// <summary>
        /// 组队PvE 副本
        /// </summary>
        public static int MULTIPVE__COUNT = 20;

        /// <summary>
        /// 登陆任务
        /// LoginMission：7  
        /// </summary>
        public static int LoginMission__COUNT = 7;

        //坐骑
        public static int MOUNT_CHARACTERISTICS_COUNT = 6;
        public static int MOUNT_FOREVER_CHARACTERISTICS__COUNT = 7;
        public static int MOUNT_MOUNTLIST_COUNT = 10;

        //快捷栏
        public static int SHORTCUT__COUNT = 40;
        public static int CDTIME__COUNT = 50;
        public static int LINGXU__COUNT = 50;
        public static int MAIL_ITEM__COUNT = 4;
        public static int CAMPAIGNS__COUNT = 15;

        /// <summary>
        /// Refreshes every static count from the data tree with one GetNodeCount lookup per field.
        /// It reads DBXMLManager.RootBranch, so it has to run before that branch is cleared;
        /// BuildBranch calls it in that order.
        /// </summary>
        public static void UpdateDbNodeCount()
        {
            DbBranch rootBranch = FenteDex.RealSingleton<DBXMLManager>.GetInstance().RootBranch;
            // Without a tree nothing is touched, and all counts keep their previous values.
            if (rootBranch == null) return;
            //目标分支
            TARGET_CONTEXT_MENU_MISSIONS_OPTIONS__COUNT = GetNodeCount(rootBranch, "TARGET:CONTEXT_MENU:MISSIONS_OPTIONS:-1");
            TARGET_CONTEXT_MENU_TELEPORT_TEXT_COUNT = GetNodeCount(rootBranch, "TARGET:CONTEXT_MENU:TELEPORT_TEXT");
            TARGET_CONTEXT_MENU_MISSION_RING__COUNT = GetNodeCount(rootBranch, "TARGET:CONTEXT_MENU:MISSION_RING:-1");
            TARGET_MODIFIERS_BONUS__COUNT = GetNodeCount(rootBranch, "TARGET:MODIFIERS:BONUS:-1");
            TARGET_MODIFIERS_MALUS__COUNT = GetNodeCount(rootBranch, "TARGET:MODIFIERS:MALUS:-1");

            //公会分支
            GROUP_MEM_DYN_COUNT = GetNodeCount(rootBranch, "GROUP:GROUP_MEM_DYN");
            GROUP_MEM_DYN_BONUS__COUNT = GetNodeCount(rootBranch, "GROUP:GROUP_MEM_DYN:BONUS:-1");
            GROUP_MEMBER_COUNT = GetNodeCount(rootBranch, "GROUP:GROUP_MEMBER");
            GROUP_APPLYER_COUNT = GetNodeCount(rootBranch, "GROUP:GROUP_APPLYER");

            //物品栏相关
            INVENTORY_HAND__COUNT = GetNodeCount(rootBranch, "INVENTORY:HAND:-1");
            INVENTORY_MISSION_BAG__COUNT = GetNodeCount(rootBranch, "INVENTORY:MISSION_BAG:-1");
            INVENTORY_BAG__COUNT = GetNodeCount(rootBranch, "INVENTORY:BAG:-1");
            INVENTORY_EQUIP__COUNT = GetNodeCount(rootBranch, "INVENTORY:EQUIP:-1");
            INVENTORY_TEMP__COUNT = GetNodeCount(rootBranch, "INVENTORY:TEMP:-1");
            INVENTORY_BAG_INDEX__COUNT = GetNodeCount(rootBranch, "INVENTORY:BAG_INDEX:-1");

            MODIFIERS_BONUS__COUNT = GetNodeCount(rootBranch, "MODIFIERS:BONUS:-1");
            MODIFIERS_MALUS__COUNT = GetNodeCount(rootBranch, "MODIFIERS:MALUS:-1");

            // TRADING:SHOP and TRADING:SHOP:-1 read two different branches: the first is SHOP's
            // own count, the second is the count of its unnamed child.
            TRADING_SHOP_COUNT = GetNodeCount(rootBranch, "TRADING:SHOP");
            TRADING_SHOP__COUNT = GetNodeCount(rootBranch, "TRADING:SHOP:-1");
            MAGIC_WEAPON__COUNT = GetNodeCount(rootBranch, "MAGIC_WEAPON:-1");
            MAGIC_WEAPON__ATTRIBUTE_COUNT = GetNodeCount(rootBranch, "MAGIC_WEAPON:-1:ATTRIBUTE");
            MAGIC_WEAPON__PHRASE_COUNT = GetNodeCount(rootBranch, "MAGIC_WEAPON:-1:PHRASE");
            //特殊选择任务
            CHOOSE_MISSIONS__COUNT = GetNodeCount(rootBranch, "CHOOSE_MISSIONS:-1");

            //任务相关
            MISSIONS__COUNT = GetNodeCount(rootBranch, "MISSIONS:-1");
            MISSIONS__TALK_COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:TALK");
            MISSIONS__TALK_DIALOG_COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:TALK:DIALOG");
            MISSIONS__TALK_DIALOG_ANSWERS_COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:TALK:DIALOG:ANSWERS");
            MISSIONS__GOALS__COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:GOALS:-1");
            MISSIONS__REWARDITEM_COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:REWARDITEM");
            MISSIONS__TARGET_COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:TARGET");
            MISSIONS__HISTO__COUNT = GetNodeCount(rootBranch, "MISSIONS:-1:HISTO:-1");

            ACHIEVEMENT__COUNT = GetNodeCount(rootBranch, "ACHIEVEMENT:-1");
            ACHIEVEMENT__REWARDS_COUNT = GetNodeCount(rootBranch, "ACHIEVEMENT:-1:REWARDS");
            ACHIEVEMENT__GOALS__COUNT = GetNodeCount(rootBranch, "ACHIEVEMENT:-1:GOALS:-1");

            DAILY__COUNT = GetNodeCount(rootBranch, "DAILY:-1");
            DAILY__REWARDS_COUNT = GetNodeCount(rootBranch, "DAILY:-1:REWARDS");
            DAILY__GOALS__COUNT = GetNodeCount(rootBranch, "DAILY:-1:GOALS:-1");

            UNACCEPTED_MISSIONS__COUNT = GetNodeCount(rootBranch, "UNACCEPTED_MISSIONS:-1");
            UNACCEPTED_MISSIONS__REWARDITEM_COUNT = GetNodeCount(rootBranch, "UNACCEPTED_MISSIONS:-1:REWARDITEM");

            Activity__COUNT = GetNodeCount(rootBranch, "Activity:-1");

            MULTIPVE__COUNT = GetNodeCount(rootBranch, "MultiPvE:-1");

            LoginMission__COUNT = GetNodeCount(rootBranch, "LOGINMISSION:-1");

            MOUNT_CHARACTERISTICS_COUNT = GetNodeCount(rootBranch, "MOUNT:CHARACTERISTICS");
            MOUNT_FOREVER_CHARACTERISTICS__COUNT = GetNodeCount(rootBranch, "MOUNT:FOREVER_CHARACTERISTICS:-1");
            MOUNT_MOUNTLIST_COUNT = GetNodeCount(rootBranch, "MOUNT:MOUNTLIST");

            SHORTCUT__COUNT = GetNodeCount(rootBranch, "SHORTCUT:-1");

            CDTIME__COUNT = GetNodeCount(rootBranch, "CDTIME:-1");
            LINGXU__COUNT = GetNodeCount(rootBranch, "LINGXU:-1");
            MAIL_ITEM__COUNT = GetNodeCount(rootBranch, "MAIL_ITEM:-1");
            CAMPAIGNS__COUNT = GetNodeCount(rootBranch, "CAMPAIGNS:-1");
        }

        /// <summary>
        /// Walks one path from parent by splitting on ':' and looking up each segment among branch
        /// children by exact name. Returns the last branch's mCount, or 1 when any segment is
        /// missing, because a null parent makes every later lookup null too. Example:
        /// "INVENTORY:BAG:-1" finds INVENTORY under the root, BAG under it, then BAG's unnamed
        /// child.
        /// </summary>
        private static int GetNodeCount(DbBranch parent, string name)
        {
            string[] nodes = new string[10];
            // Split gives an empty segment for a doubled or trailing colon, and that segment then
            // matches a branch with an empty name.
            nodes = name.Split(':');

            DbBranch curParent = parent;
            DbBranch child = null;

            for (int i = 0; i < nodes.Length; ++i)
            {
                string node = nodes[i];
                if (node == null) break;
                // "-1" becomes the empty string because DbBranch.Serialize renames branches read
                // as "-1" to empty, so only this form matches them.
                if (node == "-1") node = string.Empty;

                child = GetChildBranch(curParent, node);
                curParent = child;
            }

            // A missing segment anywhere leaves child null and yields 1; a found branch returns
            // mCount as stored, which may be 0.
            if (child == null) return 1;
            return child.mCount;
        }

        /// <summary>
        /// Does a linear search of a branch's direct branch children; the first exact name match
        /// wins, so duplicate names resolve to the earliest child. A null parent gives null, which
        /// lets GetNodeCount carry a failed lookup down the path without extra checks.
        /// </summary>
        private static DbBranch GetChildBranch(DbBranch parent, string name)
        {
            if (parent == null) return null;

            List<DbBranch> children = parent.mBranchChildren;
            for (int i = 0; i < children.Count; ++i)
            {
                if (children[i].mName == name)
                    return children[i];
            }
            return null;
        }

    }
}
