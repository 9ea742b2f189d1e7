/*
 * Keeps a name-to-position table of monsters for the map. init converts a server position into
 * client space and stores its x and z as a 2D point, keeping the first position seen for each
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;

namespace FenteDex
{
    public class MapMonsterManger : Singleton<MapMonsterManger>
    {
        public Vector2 pos = new Vector2(0, 0);
        public Dictionary<string, Vector2> dictionary = new Dictionary<string, Vector2>();

        public void clear()
        {
            dictionary.Clear();
        }

        /// <summary>
        /// The parameter pos hides the field of the same name, so the field is never touched here;
        /// a repeated name leaves the stored point unchanged, and the method always returns true.
        /// </summary>
        public bool init( string monsterName, Vector2 pos )
        {
            float x = 0;
            float y = 0;
            float z = 0;
            int serverPosX = (int)pos.x;
            int serverPosY = (int)pos.y;
            GameClient.ServerPosToClientPos( serverPosX, serverPosY, 0, ref x, ref y, ref z );
            pos.Set( x, z );

            if (!dictionary.ContainsKey(monsterName))
            {
                dictionary.Add(monsterName, pos);
            }
            return true;
        }
    }
}
