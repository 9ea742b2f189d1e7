/*
 * Builds four lists of special properties from the "CHARACTER_INFO:SPECIALPROPERTY" database
 * branch, one for each SpecialPropertyType value 0 to 3. Each list holds SpecialProperty objects
 * bound to numbered child branches. SpecialPropertyManager.Init runs from the constructor,
 * registers one observer on the root branch and builds every list; RegisterCallback later attaches
 * a handler to that observer. When the root branch is missing, Init stops early, so the array and
 * the observer stay null and lookups return null.
 */
using System;
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;

namespace FenteDex
{
    //一个职业的一套属性
    public class SpecialPropertyList
    {
        /// <summary>
        /// Holds the entry count set by Build; together with the list size it bounds GetProperty.
        /// </summary>
        public int NB_Property;
        public SpecialPropertyType type;

        private List<SpecialProperty> specialPropertyList;

        public SpecialPropertyList()
        {
            Init();
        }

        public void Init()
        {
            InitCommon();
        }

        public void Reset()
        {
            InitCommon();
        }

        /// <summary>
        /// Sets type to the NB_SpecialPropertyType marker, meaning no kind has been built;
        /// NB_Property and the list are left as they are.
        /// </summary>
        private void InitCommon()
        {
            type = SpecialPropertyType.NB_SpecialPropertyType;
        }

        /// <summary>
        /// Creates a fresh list on each call, so building again replaces the earlier entries. Entry
        /// i is bound to child branch prefix plus i with state (SpecialPropertyStateType)i; for
        /// example, Force yields FORCE0 to FORCE15. If the branch check fails, nothing changes,
        /// including type.
        /// </summary>
        public void Build(int spelProperty,SpecialPropertyType propertyType)
        {
            if (!DBRoot.CheckBranchNode(spelProperty))
            {
                return;
            }

            DBRoot dbRoot = DBRoot.GetInstance();
            type = propertyType;

            specialPropertyList = new List<SpecialProperty>();
            //根据属性类型数量长度初始化
            switch (propertyType)
            {
                // The size of each kind is fixed: Force 16, FendForce 18, Ignore 16 and
                // FendControl 9 entries.
                case SpecialPropertyType.Force:
                    NB_Property = 16;
                    for (int i = 0; i < 16; i++)
                    {
                        SpecialProperty specialProperty = new SpecialProperty();
                        specialProperty.Init(propertyType, (SpecialPropertyStateType)i, dbRoot.GetBranch(spelProperty, string.Format("FORCE{0}", i)));
                        specialPropertyList.Add(specialProperty);
                    }

                    break;
                case SpecialPropertyType.FendForce:
                    NB_Property = 18;
                    for (int i = 0; i < 18; i++)
                    {
                        SpecialProperty specialProperty = new SpecialProperty();
                        specialProperty.Init(propertyType, (SpecialPropertyStateType)i, DBRoot.GetInstance().GetBranch(spelProperty, string.Format("FENDFORCE{0}", i)));
                        specialPropertyList.Add(specialProperty);
                    }

                    break;
                case SpecialPropertyType.Ignore:
                    NB_Property = 16;
                    for (int i = 0; i < 16; i++)
                    {
                        SpecialProperty specialProperty = new SpecialProperty();
                        specialProperty.Init(propertyType, (SpecialPropertyStateType)i, DBRoot.GetInstance().GetBranch(spelProperty, string.Format("IGNORE{0}", i)));
                        specialPropertyList.Add(specialProperty);
                    }

                    break;
                case SpecialPropertyType.FendControl:
                    NB_Property = 9;
                    for (int i = 0; i < 9; i++)
                    {
                        SpecialProperty specialProperty = new SpecialProperty();
                        specialProperty.Init(propertyType, (SpecialPropertyStateType)i, DBRoot.GetInstance().GetBranch(spelProperty, string.Format("FENDCONTROL{0}", i)));
                        specialPropertyList.Add(specialProperty);
                    }

                    break;
                // Any other kind leaves the list empty and NB_Property unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks both bounds, so an index past the built count returns null; a Force list with 16
        /// entries gives null for 16 or 17. The list must already exist, which means Build got past
        /// its branch check.
        /// </summary>
        public SpecialProperty GetProperty(SpecialPropertyStateType type)
        {
            if ((int)type >= specialPropertyList.Count)
            {
                return null;
            }

            if ((int)type < 0 || (int)type >= NB_Property)
            {
                return null;
            }

            return specialPropertyList[(int)type];
        }
    };


    /// <summary>
    /// 属性系统管理器
    /// </summary>
    public class SpecialPropertyManager
    {
        /// <summary>
        /// Indexed by SpecialPropertyType value; null until Init succeeds, and null again after
        /// Reset.
        /// </summary>
        private SpecialPropertyList[] mCharacterSpecialProperty;
        private SpecialPropertyDBObserver specialPropertyDBObserver;
        private int specialPropertyRootBranch;

        public SpecialPropertyManager()
        {
            Init();
        }


        /// <summary>
        /// Returns null for values outside 0 to 3, before Init succeeds, or after Reset.
        /// </summary>
        public SpecialPropertyList GetSpecialPropertyList(SpecialPropertyType type)
        {
            if (mCharacterSpecialProperty == null || (int)type >= mCharacterSpecialProperty.Length)
            {
                return null;
            }

            if ((int)type < 0 || (int)type >= 4)
            {
                return null;
            }

            return mCharacterSpecialProperty[(int)type];
        }


        public void Init()
        {
            specialPropertyRootBranch = DBRoot.GetInstance().GetServerDBBranch("CHARACTER_INFO:SPECIALPROPERTY");//特殊条件属性的父节点
            if (!DBRoot.CheckBranchNode(specialPropertyRootBranch))
            {
                return;
            }
            //注册特殊属性更改观察者
            specialPropertyDBObserver = new SpecialPropertyDBObserver();
            DBRoot.GetInstance().AddBranchObserver(specialPropertyRootBranch, specialPropertyDBObserver);

            //初始化4套属性
            mCharacterSpecialProperty = new SpecialPropertyList[4];
            // The cast (SpecialPropertyType)i gives each list its kind, so array position and kind
            // stay in step for GetSpecialPropertyList.
            for (int i = 0; i < 4; i++)
            {
                mCharacterSpecialProperty[i] = new SpecialPropertyList();
                mCharacterSpecialProperty[i].Build(specialPropertyRootBranch, (SpecialPropertyType)i);
            }
        }

        /// <summary>
        /// Drops only the local references; Init must run again before lookups or RegisterCallback
        /// work.
        /// </summary>
        public void Reset()
        {
            mCharacterSpecialProperty = null;
            specialPropertyDBObserver = null;
            specialPropertyRootBranch = 0;
        }

        /// <summary>
        /// Assignment replaces any handler set earlier, and nothing is stored when Init could not
        /// create the observer.
        /// </summary>
        public void RegisterCallback(SpecialPropertyDBObserver.UpdateChanges OnSpecialPropertyChanged)
        {
            if (specialPropertyDBObserver == null)
            {
                return;
            }
            specialPropertyDBObserver.OnUpdateChanges = OnSpecialPropertyChanged;
        }
    };
}
