/*
 * Loads the "Character" JSON config once into a map from asset file names to paths, and answers
 * path lookups from it through the singleton instance.
 */
using System.Collections.Generic;
using LitJson;
using FenteDex;
using UnityEngine;
namespace FenteDex
{
    /// <summary>
    /// 人物资源版本管理
    /// 是否有必要全部保存这个映射表？
    /// </summary>
    public class CharacterVersionManager : Singleton<CharacterVersionManager>
    {
        private string mConfigName;
        //可能是需要将符合编码规定的文件名作为key,然而默认的key
        //用了entityID，这些id未来是否需要判断规律处理一种映射自动生成的关系？
        //这么做的坏处是人物是文件过多，在资源服务器上冗余。
        public Dictionary<string, string> mCurrentConfiguration = null;
        private bool mIsLoad = false;
        public CharacterVersionManager()
        {
            mCurrentConfiguration = new Dictionary<string, string>();
        }


        public void Load()
        {
            // Does nothing after a successful load until Clear runs; if the config isn't found,
            // mIsLoad stays false and the next Load tries again.
            if (mIsLoad) return;
            mConfigName = "Character";
			LoadConfig();
        }

        public void Free()
        {
            // After Free the map is null, so GetAssetPath returns empty until a later Load
            // succeeds.
            Clear();
            mCurrentConfiguration = null;
        }

        public void Clear()
        {
            if (mCurrentConfiguration != null)
            {
                mCurrentConfiguration.Clear();
            }
            mIsLoad = false;
        }

        private bool LoadConfig()
        {
            TextFileHolder textHolder
                = ResourceConfigManager.instance.GetConfig(mConfigName);
            // Returns false without touching the map when ResourceConfigManager has no such
            // config; otherwise the parsed JSON replaces the whole map.
            if (textHolder == null) return false;
            mCurrentConfiguration
                = JsonMapper.ToObject<Dictionary<string, string>>(textHolder.bin);
            mIsLoad = true;
            return true;
        }

        /// <summary>
        /// 通过文件名前缀得到查路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetAssetPath(string fileName)
        {
            // Gives string.Empty for a null or empty name, a freed map or a missing key.
            if (string.IsNullOrEmpty(fileName) || mCurrentConfiguration == null)
            {
                return string.Empty;
            }
            if (!mCurrentConfiguration.ContainsKey(fileName))
            {
                return string.Empty;
            }
            return mCurrentConfiguration[fileName];
        }
    }
}
