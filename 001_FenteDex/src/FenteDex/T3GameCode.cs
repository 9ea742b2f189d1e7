/*
 * Holds a client error code for a missing IP configuration file.
 */
using System.Timers;

using FenteDex;
using ZenraLix;

namespace FenteDex
{
    class T3GameCode
    {
        /// <summary>
        /// IP配置文件不存在
        /// </summary>
        public const int ERR_IP_CONFIG = -1123;
    }
}
