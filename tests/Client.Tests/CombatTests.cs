using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using GameServer;
using Xunit;

public sealed class CombatTests : IClassFixture<InWorld>
{
    readonly InWorld w;

    public CombatTests(InWorld world) { w = world; }

    [Fact]
    public void Probe()
    {
        StringWriter sw = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(sw);
        w.Do("wait 1");
        Assembly client = AssemblyLoadContext.All.Where(c => c.Assemblies.Any(a => a.GetName().Name == "Client") && c != AssemblyLoadContext.Default).Last().Assemblies.First(a => a.GetName().Name == "Client");
        Type em = client.GetType("FenteDex.EntityManager");
        object mgr = em.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null) ?? em.GetMethod("GetInstance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy, Type.EmptyTypes).Invoke(null, null);
        object user = em.GetMethod("GetUserEntity").Invoke(mgr, null);
        string info = "user " + user;
        if (user != null)
        {
            object sm = user.GetType().GetMethod("GetScoresManager").Invoke(user, null);
            foreach (var m in sm.GetType().GetMethods().Where(m => m.Name == "GetScoresInfo")) {
                Type st = m.GetParameters()[0].ParameterType;
                object si = m.Invoke(sm, new object[] { Enum.ToObject(st, 0) });
                info += " hp " + (si == null ? "null" : si.GetType().GetField("Current").GetValue(si) + "/" + si.GetType().GetField("Max").GetValue(si));
            }
            var fb = user.GetType().BaseType.GetField("mBars", BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public) ?? user.GetType().BaseType.BaseType.GetField("mBars", BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public);
            object bars = fb?.GetValue(user);
            info += " bars " + (bars == null ? "?" : bars.GetType().GetField("mHP").GetValue(bars) + "/" + bars.GetType().GetField("mMaxHP").GetValue(bars));
            info += " ready " + sm.GetType().GetProperty("RegisterIsReady")?.GetValue(sm);
        }
        w.Do("tree MainWindow/PPH_PlayerHead/Anchor/Window/pb2");
        Console.SetOut(old);
        File.WriteAllText("/tmp/combat_probe.txt", info + "\n" + sw + "\n" + w.Player.Report());
    }
}
