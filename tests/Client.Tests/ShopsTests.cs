using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using FenteDex;
using GameServer;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>Runs the shop tests in the order of their names: the welcome mail's money (T1) pays for the shops.</summary>
public sealed class ByName : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
    {
        return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }
}

/// <summary>Shops, market, mail (J31-J35): one client in the world (a second one for the market).</summary>
[TestCaseOrderer("ByName", "Client.Tests")]
public sealed class ShopsTests : IClassFixture<InWorld>
{
    const string Mail = "PMa_Mail/Anchor/Window/";
    const string NpcShop = "PNS_NPCShop/Anchor/Window/";
    const string Buy = "PBu_Buy/Anchor/Window/";
    const string Mall = "PMl_Mall/Anchor/Window/";
    const string MallBuy = "PMB_MallBuy/Anchor/Window/";
    const string HonourShop = "PHS_HorShop/Anchor/Window/";
    const string Market = "PCn_Consignment/Anchor/Window/";
    const string Erase = "\b\b\b\b\b\b\b\b";

    readonly InWorld w;

    public ShopsTests(InWorld world)
    {
        w = world;
    }

    /// <summary>Calls the client's own code in the player's load context (static members by name).</summary>
    static Type ClientType(FreshPlayer p, string name)
    {
        AssemblyLoadContext context = (AssemblyLoadContext)typeof(FreshPlayer).GetField("mContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
        return context.Assemblies.First(a => a.GetName().Name == "Client").GetType(name, true);
    }

    /// <summary>GameUIManager.instance.ShowWindow(window, true): what the code that opens a window without a button on
    /// this screen does.</summary>
    static void ShowWindow(FreshPlayer p, string window)
    {
        Type manager = ClientType(p, "GameUIManager");
        object instance = manager.GetProperty("instance").GetValue(null);
        manager.GetMethod("ShowWindow", new[] { typeof(string), typeof(bool), typeof(List<string>) }).Invoke(instance, new object[] { window, true, null });
    }

    /// <summary>Runs frames until text is off the screen (at most 5 s).</summary>
    void Gone(string text)
    {
        for (int i = 0; i < 50 && w.Screen.Contains(text); i++) w.Do("wait 0.1");
        Assert.False(w.Screen.Contains(text), "\"" + text + "\" still on screen\n" + w.Player.Report());
    }

    long Money(Character c, T3MoneyType type) { return c.Money[(int)type]; }

    int Count(Character c, string sheet)
    {
        uint id = GameService.ItemRowByName(sheet).Id;
        int n = 0;
        foreach (int slot in c.BagIndex)
            if (slot < Character.BagSlots && c.Items[slot] != null && c.Items[slot].Sheet == id) n += c.Items[slot].Quantity;
        return n;
    }

    [Fact]
    public void T1_Mail_WelcomeMailAttachmentsGoToTheBagThenDelete()
    {
        // Nothing on the screen opens the mail window (the help panel's mail button logs out): as the code would.
        ShowWindow(w.Player, "PMa_Mail");
        w.Until(Mail + "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/r_title \"Welcome\"");
        w.Do("wait 0.2");
        int potions = Count(w.Character, "small_heal_potion");
        w.Do("click " + Mail + "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/tab");
        w.Until(Mail + "lv0/content/l1 \"Steward\"");
        w.Shows(Mail + "lv0/receive/it0/l2 \"100\"");
        w.Do("click Collect");
        Gone(Mail + "lv0/receive/it0/l2");
        Assert.Equal(100, Money(w.Character, T3MoneyType.UNBOUND_YUANBAO));
        Assert.Equal(20, Money(w.Character, T3MoneyType.BOUND_YUANBAO));
        Assert.Equal(200, Money(w.Character, T3MoneyType.UNBOUND_MONEY));
        Assert.Equal(potions + 2, Count(w.Character, "small_heal_potion"));
        Assert.Empty(w.Character.Mails[0].Attachments);

        w.Do("click Delete");
        Gone("r_title \"Welcome\"");
        Assert.Empty(w.Character.Mails);
        w.Do("click Close");
        Assert.DoesNotContain("[window] PMa_Mail", w.Screen);
    }

    [Fact]
    public void T2_NpcShop_BuyTakesThePriceAndPutsTheGoodsInTheBag()
    {
        // The NPC menu's shop entry (UINPCPanel TeleShop) shows PNS_NPCShop and sends BOTCHAT:START_TRADE_ITEM.
        ShowWindow(w.Player, "PNS_NPCShop");
        ClientType(w.Player, "T3MsgHandle.MsgTrade").GetMethod("SendStartBotTrade").Invoke(null, null);
        w.Until(NpcShop + "$l1 \"General store\"");
        w.Until(NpcShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl1 \"Small Heal Potion\"");
        w.Until("rl1 \"Iron Ore\"");
        w.Do("wait 0.2");
        long silver = Money(w.Character, T3MoneyType.UNBOUND_MONEY);
        int potions = Count(w.Character, "small_heal_potion");

        w.Do("click " + NpcShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/b1");
        w.Do("click " + NpcShop + "b5");
        w.Until("[window] PBu_Buy");
        w.Do("type " + Buy + "lv2/Input/ss1 " + Erase + "3");
        w.Do("wait 1.2");
        w.Shows(Buy + "lv2/rl3");
        w.Do("click " + Buy + "lv1/b1");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PBu_Buy", w.Screen);
        Assert.Equal(silver - 30, Money(w.Character, T3MoneyType.UNBOUND_MONEY));
        Assert.Equal(potions + 3, Count(w.Character, "small_heal_potion"));

        w.Do("click " + NpcShop + "b6");
        Assert.DoesNotContain("[window] PNS_NPCShop", w.Screen);
    }
}
