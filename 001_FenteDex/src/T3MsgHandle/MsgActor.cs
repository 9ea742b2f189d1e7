/*
 * Message handler class that registers no incoming message handlers.
 */
using ZenraLix;
using Common;
using FenteDex;

namespace T3MsgHandle
{
    class MsgActor : MsgSuperFather
    {
        public override void RegisterMessageImpulsions()
        {
        }
    }
}
