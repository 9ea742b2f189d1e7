/*
 * Checks that a pushed client event reaches its handler only at the manager's next OnUpdate and
 * stops once removed, and that singleton lookups share one instance.
 */
using Common;
using FenteDex;
using UnityEngine;
using Xunit;
using ZenraLix;

// The core every part rests on: the network header, generic message names, client events, singletons.
public class CoreTests
{
    [Fact]
    public void ClientEventReachesItsFunctionUntilRemoved()
    {
        var mgr = RealSingleton<ClientEventManager>.GetInstance();
        int calls = 0;
        ClientEventManager.VoidDelegate f = e => calls++;
        mgr.AddProcessFunction(GameEventID.GELoginGameEnd, f);
        mgr.PushEvent(GameEventID.GELoginGameEnd);
        // PushEvent only queues the event, so the handler has not run yet.
        Assert.Equal(0, calls);
        mgr.OnUpdate();
        Assert.Equal(1, calls);

        mgr.RemoveProcessFunction(GameEventID.GELoginGameEnd, f);
        mgr.PushEvent(GameEventID.GELoginGameEnd);
        mgr.OnUpdate();
        // Still 1: the removed handler gets no further events.
        Assert.Equal(1, calls);
    }

    class Slotted { }

    [Fact]
    public void SingletonKeepsOneInstancePerClientSlot()
    {
        Slotted a = Singleton<Slotted>.GetInstance();
        Assert.Same(a, Singleton<Slotted>.Instance);
        // The default instance is the one held under slot Global.g_index.
        Assert.Same(a, Singleton<Slotted>.GetInstance(Global.g_index));
        Assert.Same(a, RSingleton<Slotted>.GetInstance());
    }
}
