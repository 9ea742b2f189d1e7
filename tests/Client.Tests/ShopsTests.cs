/*
 * Drives a headless game client through the NPC shop, blue diamond mall, honour shop, market, mail
 * and lottery windows, then checks the server-side character's money, bag, mails and map after
 * each action. All tests share one InWorld fixture, and ByName runs them by method name, so what
 * T1 takes from the welcome mail is what T2 to T8 spend on the same character. Helpers reach the
 * client's own types by reflection through the player's AssemblyLoadContext, either to open
 * windows that have no button on screen or to click the n-th of several rows that share a path.
 * Bag, Left and Count read the bag through BagIndex and count only slots below Character.BagSlots.
 */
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
    /// <summary>
    /// Sorting by method name alone drives the order; the T1_ to T8_ prefixes are what put the
    /// welcome mail first.
    /// </summary>
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
    {
        // Ordinal compares character codes, so a T10_ test would sort between T1_ and T2_.
        return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }
}

/// <summary>Shops, market, mail (J31-J35): one client in the world (a second one for the market).</summary>
[TestCaseOrderer("ByName", "Client.Tests")]
public sealed class ShopsTests : IClassFixture<InWorld>
{
    /// <summary>
    /// Window path prefixes, each ending in '/', so that a child path can be appended directly.
    /// </summary>
    const string Mail = "PMa_Mail/Anchor/Window/";
    const string NpcShop = "PNS_NPCShop/Anchor/Window/";
    const string Buy = "PBu_Buy/Anchor/Window/";
    const string Mall = "PMl_Mall/Anchor/Window/";
    const string MallBuy = "PMB_MallBuy/Anchor/Window/";
    const string HonourShop = "PHS_HorShop/Anchor/Window/";
    const string Market = "PCn_Consignment/Anchor/Window/";
    /// <summary>
    /// Eight backspaces, typed ahead of a number so that an input field's earlier text (up to eight
    /// characters) is removed before the new value.
    /// </summary>
    const string Erase = "\b\b\b\b\b\b\b\b";

    /// <summary>
    /// The shared fixture's client; its character carries money, items and mails from one test to
    /// the next.
    /// </summary>
    readonly InWorld w;

    public ShopsTests(InWorld world)
    {
        w = world;
    }

    /// <summary>Calls the client's own code in the player's load context (static members by name).</summary>
    static Type ClientType(FreshPlayer p, string name)
    {
        // The client assemblies live in the player's own load context (private field mContext); a
        // type taken from the test's context would be a different type, so the lookup has to go
        // through this context.
        AssemblyLoadContext context = (AssemblyLoadContext)typeof(FreshPlayer).GetField("mContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
        // First throws if no assembly named Client is loaded, and GetType(name, true) throws if
        // the type is missing, so a wrong name fails the test immediately.
        return context.Assemblies.First(a => a.GetName().Name == "Client").GetType(name, true);
    }

    /// <summary>A type of the player's, engine's or NGUI stand-in's assemblies in the player's load context.</summary>
    static Type ClientPlayerType(FreshPlayer p, string name)
    {
        AssemblyLoadContext context = (AssemblyLoadContext)typeof(FreshPlayer).GetField("mContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
        // Searches every assembly in the context and returns the first that defines the name; the
        // engine and UI types are not in the Client assembly.
        foreach (Assembly a in context.Assemblies)
        {
            Type t = a.GetType(name, false);
            if (t != null) return t;
        }
        throw new InvalidOperationException("no type " + name);
    }

    /// <summary>GameUIManager.instance.ShowWindow(window, true): what the code that opens a window without a button on
    /// this screen does.</summary>
    static void ShowWindow(FreshPlayer p, string window)
    {
        // The manager is a singleton reached through its static instance property.
        Type manager = ClientType(p, "GameUIManager");
        object instance = manager.GetProperty("instance").GetValue(null);
        // The overload is picked by its exact parameter types (string, bool, List<string>); null
        // is passed for the list.
        manager.GetMethod("ShowWindow", new[] { typeof(string), typeof(bool), typeof(List<string>) }).Invoke(instance, new object[] { window, true, null });
    }

    /// <summary>Runs frames until text is off the screen (at most 5 s).</summary>
    void Gone(string text)
    {
        // Fifty frames of 0.1 s give the 5 s limit; the assert after the loop reports the player's
        // state if the text is still there.
        for (int i = 0; i < 50 && w.Screen.Contains(text); i++) w.Do("wait 0.1");
        Assert.False(w.Screen.Contains(text), "\"" + text + "\" still on screen\n" + w.Player.Report());
    }

    /// <summary>Clicks child below the n-th (0-based) of the list's rows named row (the player's paths reach the first).</summary>
    void ClickNth(string list, string row, int n, string child)
    {
        // PlayerSession.Resolve turns a screen path into the list's game object; the trailing '/'
        // of the path prefixes is trimmed first.
        Type session = ClientPlayerType(w.Player, "HeadlessPlayer.PlayerSession");
        object listGo = session.GetMethod("Resolve").Invoke(null, new object[] { list.TrimEnd('/') });
        object transform = listGo.GetType().GetProperty("transform").GetValue(listGo);
        int childCount = (int)transform.GetType().GetProperty("childCount").GetValue(transform);
        // Counts only active children with the given name; inactive rows and rows with other names
        // are skipped and are not counted.
        int seen = 0;
        for (int i = 0; i < childCount; i++)
        {
            object t = transform.GetType().GetMethod("GetChild").Invoke(transform, new object[] { i });
            object go = t.GetType().GetProperty("gameObject").GetValue(t);
            if ((string)go.GetType().GetProperty("name").GetValue(go) != row || !(bool)go.GetType().GetProperty("activeSelf").GetValue(go)) continue;
            // The comparison uses seen before the increment, so n = 0 takes the first matching
            // row. Example: rows item(Clone) inactive, item(Clone), item(Clone), with n = 1: the
            // inactive one is skipped, the second is seen 0, and the third is clicked.
            if (seen++ != n) continue;
            // Find resolves child relative to the chosen row, for example b1.
            object target = t.GetType().GetMethod("Find").Invoke(t, new object[] { child });
            object targetGo = target.GetType().GetProperty("gameObject").GetValue(target);
            // UICamera.Click is invoked statically on the target, as a tap on it would be.
            ClientPlayerType(w.Player, "UICamera").GetMethod("Click").Invoke(null, new object[] { targetGo });
            w.Do("wait 0.1");
            return;
        }
        // Reached when fewer than n + 1 active rows have that name.
        Assert.Fail("no row " + n + " in " + list);
    }

    /// <summary>The bag's counts by item row.</summary>
    static Dictionary<uint, int> Bag(Character c)
    {
        Dictionary<uint, int> bag = new Dictionary<uint, int>();
        // Stacks of the same sheet add up. Example: two stacks of 5 and 3 small heal potions give
        // 8 under that sheet id.
        foreach (int slot in c.BagIndex)
            if (slot < Character.BagSlots && c.Items[slot] != null)
                bag[c.Items[slot].Sheet] = (bag.TryGetValue(c.Items[slot].Sheet, out int n) ? n : 0) + c.Items[slot].Quantity;
        return bag;
    }

    /// <summary>The item row of which after holds fewer than before.</summary>
    static uint Left(Dictionary<uint, int> before, Dictionary<uint, int> after)
    {
        // Returns the first sheet whose count fell or vanished between the two snapshots; First
        // throws if nothing left the bag.
        return before.First(kv => !after.TryGetValue(kv.Key, out int n) || n < kv.Value).Key;
    }

    /// <summary>
    /// Money is an array indexed by the T3MoneyType value.
    /// </summary>
    long Money(Character c, T3MoneyType type) { return c.Money[(int)type]; }

    int Count(Character c, string sheet)
    {
        // The item sheet is found by its file name, for example small_heal_potion, and matched
        // against each slot's Sheet id.
        uint id = GameService.ItemRowByName(sheet).Id;
        int n = 0;
        foreach (int slot in c.BagIndex)
            if (slot < Character.BagSlots && c.Items[slot] != null && c.Items[slot].Sheet == id) n += c.Items[slot].Quantity;
        return n;
    }

    /// <summary>A row of Elder Moss's menu (a world tap on him, then the row).</summary>
    internal static void ElderMossMenu(InWorld p, string row)
    {
        // A world tap walks to Elder Moss; the menu window PQu3_Quest05 opens only once he is
        // reached, hence the 15 s limit.
        p.Do("touch Elder Moss");
        p.Until("[window] PQu3_Quest05", 15f);
        p.Do("wait 0.5");
        // The row is clicked by its label, for example Mailbox.
        p.Do("click " + row);
    }

    /// <summary>Opens the mail window from Elder Moss's menu row Mailbox.</summary>
    static void OpenMail(InWorld p)
    {
        ElderMossMenu(p, "Mailbox");
        // Waiting for the Welcome row ensures the server's mail list has arrived before anything
        // is clicked.
        p.Until(Mail + "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/r_title \"Welcome\"");
        p.Do("wait 0.2");
    }

    /// <summary>Takes the welcome mail's attachments (its diamonds) and closes the mail window.</summary>
    static void TakeWelcomeMail(InWorld p)
    {
        OpenMail(p);
        // Selects the mail, takes its attachments (b_attachment), then closes the window (lv0/b1).
        p.Do("click " + Mail + "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/tab");
        p.Do("click " + Mail + "lv0/content/b_attachment");
        p.Do("click " + Mail + "lv0/b1");
        // Polls for up to 2 s until the server empties Mails[0]; this assumes the welcome mail is
        // the first mail.
        for (int i = 0; i < 20 && p.Character.Mails[0].Attachments.Count > 0; i++) p.Do("wait 0.1");
    }

    /// <summary>Buys count of the blue diamond mall's goods shown as name, from the HUD's Mall button (the diamonds:
    /// the welcome mail, taken first while it holds them).</summary>
    internal static void BuyInMall(InWorld p, string name, int count)
    {
        const string Rows = Mall + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/";
        // The mail is taken only while it still holds attachments; the Count check keeps Mails[0]
        // from being read on an empty list once T1 has deleted it.
        if (p.Character.Mails.Count > 0 && p.Character.Mails[0].Attachments.Count > 0) TakeWelcomeMail(p);
        p.Do("click MainWindow/PCh_Chat/Anchor1/Window/it8/t_mall");
        p.Until(Rows + "item(Clone)/rl1/rich_text \"" + name + "\"");
        p.Do("wait 0.2");
        // Collects the mall's name lines in screen order, so that the index of the wanted name is
        // also its item(Clone)#k row index.
        string[] rows = p.Screen.Split('\n').Where(l => l.Contains(Rows + "item(Clone)/rl1/rich_text ")).ToArray();
        int row = Array.FindIndex(rows, l => l.EndsWith("\"" + name + "\""));
        // The sheet is found by display name so that the bag count before and after can be
        // compared.
        uint sheet = GameService.ItemRows.Values.First(r => r.UIName == name).Id;
        int have = GameService.CountItem(p.Character, sheet);
        p.Do("click " + Rows + "item(Clone)#" + row + "/b1");
        p.Do("click " + Mall + "b5");
        p.Until("[window] PMB_MallBuy");
        p.Do("type " + MallBuy + "lv2/Input/ss1 " + Erase + count);
        p.Do("click " + MallBuy + "lv1/b1");
        // Polls for up to 3 s until the bag holds count more of the sheet, because the grant
        // arrives from the server after the click.
        for (int i = 0; i < 30 && GameService.CountItem(p.Character, sheet) < have + count; i++) p.Do("wait 0.1");
        Assert.Equal(have + count, GameService.CountItem(p.Character, sheet));
        // b6 closes the mall and leaves the HUD for the caller.
        p.Do("click " + Mall + "b6");
    }

    [Fact]
    public void T1_Mail_WelcomeMailAttachmentsGoToTheBagThenDelete()
    {
        OpenMail(w);
        int potions = Count(w.Character, "small_heal_potion");
        w.Do("click " + Mail + "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/tab");
        w.Until(Mail + "lv0/content/l1 \"Steward\"");
        w.Shows(Mail + "lv0/receive/it0/l2 \"100\"");
        w.Do("click " + Mail + "lv0/content/b_attachment");
        Gone(Mail + "lv0/receive/it0/l2");
        // After the take, the mail's currencies have landed: 100 blue diamonds, 20 red, 200
        // silver, and two more potions. T3 relies on those 20 red.
        Assert.Equal(100, Money(w.Character, T3MoneyType.UNBOUND_YUANBAO));
        Assert.Equal(20, Money(w.Character, T3MoneyType.BOUND_YUANBAO));
        Assert.Equal(200, Money(w.Character, T3MoneyType.UNBOUND_MONEY));
        Assert.Equal(potions + 2, Count(w.Character, "small_heal_potion"));
        Assert.Empty(w.Character.Mails[0].Attachments);

        // Deleting the mail removes it from the character on the server as well, so later tests
        // find no mail.
        w.Do("click " + Mail + "lv0/content/b_delete");
        Gone("r_title \"Welcome\"");
        Assert.Empty(w.Character.Mails);
        w.Do("click " + Mail + "lv0/b1");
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
        // Types the amount 3 after erasing the field; the wait lets the price line rl3 appear
        // before it is checked.
        w.Do("type " + Buy + "lv2/Input/ss1 " + Erase + "3");
        w.Do("wait 1.2");
        w.Shows(Buy + "lv2/rl3");
        w.Do("click " + Buy + "lv1/b1");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PBu_Buy", w.Screen);
        // Three potions for 30 silver: 10 silver each.
        Assert.Equal(silver - 30, Money(w.Character, T3MoneyType.UNBOUND_MONEY));
        Assert.Equal(potions + 3, Count(w.Character, "small_heal_potion"));

        // A second goods: a second click on a selected row buys it too (one).
        int mana = Count(w.Character, "small_mana_potion");
        // Row 1 is the second active row; the first click selects it and the second, on the
        // selected row, opens the buy window with one unit.
        ClickNth(NpcShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/", "item(Clone)", 1, "b1");
        ClickNth(NpcShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/", "item(Clone)", 1, "b1");
        w.Until("[window] PBu_Buy");
        w.Do("wait 0.2");
        w.Shows(Buy + "lv2/rl1/rich_text \"Small Mana Potion\"");
        w.Do("click " + Buy + "lv1/b1");
        for (int i = 0; i < 20 && Count(w.Character, "small_mana_potion") == mana; i++) w.Do("wait 0.1");
        // 42 in all from the start of the test: 30 for the potions plus 12 for one mana potion.
        Assert.Equal(silver - 42, Money(w.Character, T3MoneyType.UNBOUND_MONEY));
        Assert.Equal(mana + 1, Count(w.Character, "small_mana_potion"));

        w.Do("click " + NpcShop + "b6");
        Assert.DoesNotContain("[window] PNS_NPCShop", w.Screen);
    }

    [Fact]
    public void T3_NpcShop_NoMoreThanTheMoneyAllows()
    {
        ShowWindow(w.Player, "PNS_NPCShop");
        ClientType(w.Player, "T3MsgHandle.MsgTrade").GetMethod("SendStartBotTrade").Invoke(null, null);
        w.Until("rl1 \"Jade\"");
        w.Do("wait 0.2");
        // Jade: 5 red diamonds, 20 in hand (the welcome mail): at most 4.
        long red = Money(w.Character, T3MoneyType.BOUND_YUANBAO);
        // The 20 red come from T1's welcome mail; this fails if T1 did not run first.
        Assert.Equal(20, red);
        string jade = NpcShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/";
        // Row index 3 is the fourth active row, Jade.
        ClickNth(jade, "item(Clone)", 3, "b1");
        w.Do("click " + NpcShop + "b5");
        w.Until("[window] PBu_Buy");
        // b3 fills in the most that can be bought: 20 red at 5 each gives 4.
        w.Do("click " + Buy + "lv1/b3");
        w.Shows(Buy + "lv2/Input/ss1 \"4\"");
        w.Do("wait 1.2");
        // b+ above the maximum leaves the amount unchanged and shows the refusal text.
        w.Do("click " + Buy + "lv2/b+");
        w.Until("That is as many as you can take.");
        // b2 cancels, so no red diamonds are spent.
        w.Do("click " + Buy + "lv1/b2");
        Assert.DoesNotContain("[window] PBu_Buy", w.Screen);
        Assert.Equal(red, Money(w.Character, T3MoneyType.BOUND_YUANBAO));
        w.Do("click " + NpcShop + "b6");
    }

    [Fact]
    public void T4_Mall_BuyWithBlueDiamondsFromTheHud()
    {
        w.Do("click MainWindow/PCh_Chat/Anchor1/Window/it8/t_mall");
        w.Until(Mall + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl1/rich_text \"Lucky stone\"");
        w.Until("\"Jade\"");
        w.Do("wait 0.2");
        long blue = Money(w.Character, T3MoneyType.UNBOUND_YUANBAO);
        int stones = Count(w.Character, "shop_lucky_stone");
        w.Do("click " + Mall + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/b1");
        // rl30 shows once a row is selected; the buy button is used only after that.
        w.Until(Mall + "rl30 ");
        w.Do("click " + Mall + "b5");
        w.Until("[window] PMB_MallBuy");
        w.Do("type " + MallBuy + "lv2/Input/ss1 " + Erase + "3");
        // Three lucky stones cost 15 blue: 5 each.
        w.Shows(MallBuy + "lv2/rl3 \"15");
        w.Do("click " + MallBuy + "lv1/b1");
        Gone("[window] PMB_MallBuy");
        for (int i = 0; i < 20 && Count(w.Character, "shop_lucky_stone") == stones; i++) w.Do("wait 0.1");
        Assert.Equal(blue - 15, Money(w.Character, T3MoneyType.UNBOUND_YUANBAO));
        Assert.Equal(stones + 3, Count(w.Character, "shop_lucky_stone"));

        // The red diamond shop: asked of the server on its tab.
        w.Do("click " + Mall + "lv1/t_red");
        w.Until(Mall + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl1/rich_text \"Small Heal Potion\"");
        Assert.DoesNotContain("list_acc/item(Clone)/rl1/rich_text \"Lucky stone\"", w.Screen);
        w.Do("click " + Mall + "b6");
        Assert.DoesNotContain("[window] PMl_Mall", w.Screen);
    }

    [Fact]
    public void T5_HonourShop_BuyWithHonour()
    {
        // Opened by the arena window's shop button (UIPvPAskForMatch.OnClickHonorShop), as its code does.
        ShowWindow(w.Player, "PHS_HorShop");
        w.Until(HonourShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl1/rich_text \"Honour charm\"");
        w.Do("wait 0.2");
        // Clicks the second row (#1) first, so that the kind line changes visibly when the first
        // row is clicked afterwards.
        w.Do("click " + HonourShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)#1/b1");
        // Each item's kind line in words: the static string of its item type.
        w.Until("<S=TipNameLvUnKnown>Lucky stone</S>");
        long honour = w.Character.Riches["USER:PVP_HONOR"];
        w.Do("click " + HonourShop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/b1");
        w.Until("<S=TipNameLvUnKnown>Gift pack</S>");
        w.Do("click " + HonourShop + "b5");
        w.Until("[window] PMB_MallBuy");
        // 40 honour at 30 a charm: typing 5 stops at 1.
        Assert.Equal(40, honour);
        w.Do("type " + MallBuy + "lv2/Input/ss1 " + Erase + "5");
        w.Shows(MallBuy + "lv2/Input/ss1 \"1\"");
        w.Do("click " + MallBuy + "lv1/b1");
        Gone("[window] PMB_MallBuy");
        for (int i = 0; i < 20 && w.Character.Riches["USER:PVP_HONOR"] == honour; i++) w.Do("wait 0.1");
        // 40 - 30 leaves 10 honour.
        Assert.Equal(honour - 30, w.Character.Riches["USER:PVP_HONOR"]);
        // Exactly one charm, since the character had none before this test.
        Assert.Equal(1, Count(w.Character, "shop_honour_charm"));
        w.Do("click " + HonourShop + "b6");
        Assert.DoesNotContain("[window] PHS_HorShop", w.Screen);
    }

    /// <summary>Lists the first unbound item of the bag (one of it) at price, from the own page of the market.</summary>
    void List(InWorld p, int price)
    {
        // The price is typed before b_add, and the listing takes the price from the field.
        p.Do("type " + Market + "mine/Input/ss1 " + Erase + price);
        p.Do("click " + Market + "mine/b_add");
        p.Until("PSl_Select/Anchor/Window/pack/sv/ExUIGrid/it000", 10f);
        p.Do("wait 0.2");
        // it000 is the first cell of the selection grid, that is, the first unbound bag item.
        p.Do("click PSl_Select/Anchor/Window/pack/sv/ExUIGrid/it000/Background");
        p.Do("click PSl_Select/Anchor/Window/pack/b_sell");
        p.Until("[window] PIN_InputNum");
        p.Do("wait 0.2");
        // Confirms the amount window as it opens, listing one unit.
        p.Do("click PIN_InputNum/Anchor/Window/lv1/b1");
    }

    /// <summary>Opens the market from the HUD (the feature buttons show on a click on the player's head).</summary>
    static void OpenMarket(InWorld p)
    {
        // The head is clicked only when the market button is not already shown.
        if (!p.Screen.Contains("MainWindow/PCh_Chat/Anchor/Window/group/t_jishou"))
        {
            p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
            p.Until("MainWindow/PCh_Chat/Anchor/Window/group/t_jishou");
            p.Do("wait 0.5");
        }
        p.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_jishou");
        p.Until("[window] PCn_Consignment");
        p.Do("wait 0.2");
    }

    [Fact]
    public void T6_Market_ListBuyCollectCancel()
    {
        // Mine is the seller's own listings and OnSale is the buyer's market list.
        const string Mine = Market + "mine/sv/ExUIGrid/ExUIDragPanelContents/list/";
        const string OnSale = Market + "market/sv/ExUIGrid/ExUIDragPanelContents/list/";
        OpenMarket(w);
        w.Do("click " + Market + "lv1/t_mine");
        // What is listed: the first unbound item of the bag each time (what leaves the bag).
        Dictionary<uint, int> before = Bag(w.Character);
        List(w, 7);
        // l_count reads listed/limit, and the limit is 10.
        w.Until(Market + "mine/l_count \"1/10\"");
        Dictionary<uint, int> between = Bag(w.Character);
        List(w, 9);
        w.Until(Market + "mine/l_count \"2/10\"");
        w.Shows("rl1 \"9<I=1,30,30>#item_1:bule</I>\"");
        ItemRow first = GameService.ItemRows[Left(before, between)], second = GameService.ItemRows[Left(between, Bag(w.Character))];
        string listed = first.UIName, other = second.UIName;
        string sheet = first.Name.Replace(".sitem", ""), otherSheet = second.Name.Replace(".sitem", "");
        // word is the last word of the first listed item's name. Example: "Lucky stone" gives
        // "stone"; if the other item is "Iron Ore" it lacks the word and matching is 1, and if
        // both contain it, 2.
        string word = listed.Split(' ').Last().ToLowerInvariant();
        int matching = listed.ToLowerInvariant().Contains(word) && other.ToLowerInvariant().Contains(word) ? 2 : 1;

        // A second client on the same server acts as buyer, so it sees the seller's listings.
        using (InWorld buyer = new InWorld("acc2", "Bram", host: w.Host))
        {
            // Without diamonds the server refuses the purchase on screen; then the buyer's diamonds: its welcome mail.
            OpenMarket(buyer);
            buyer.Until(OnSale + "item(Clone)/rl1 \"9<I=1,30,30>#item_1:bule</I>\"");
            buyer.Do("click " + OnSale + "item(Clone)/b2");
            buyer.Until("[window] PAF_Affirm");
            buyer.Do("wait 0.2");
            buyer.Do("click PAF_Affirm/Anchor/Window/b2");
            // The refused purchase leaves both listings (2/2) and the buyer's 0 blue diamonds
            // untouched.
            buyer.Until("Not enough diamonds.");
            buyer.Shows(Market + "market/l_count \"2/2\"");
            Assert.Equal(0, buyer.Character.Money[(int)T3MoneyType.UNBOUND_YUANBAO]);
            buyer.Do("click " + Market + "b_close");
            // The buyer's own welcome mail gives it blue diamonds for the second attempt.
            TakeWelcomeMail(buyer);
            long blue = buyer.Character.Money[(int)T3MoneyType.UNBOUND_YUANBAO];

            OpenMarket(buyer);
            buyer.Until(OnSale + "item(Clone)/rl1 \"9<I=1,30,30>#item_1:bule</I>\"");
            buyer.Shows(OnSale + "item(Clone)/rl1 \"7<I=1,30,30>#item_1:bule</I>\"");
            buyer.Shows(Market + "market/l_count \"2/2\"");
            // A search that matches nothing, then one that matches.
            buyer.Do("type " + Market + "market/Input/ss1 " + Erase + "dragon");
            buyer.Do("click " + Market + "market/b_search");
            // A word no listing contains gives 0/0.
            buyer.Until(Market + "market/l_count \"0/0\"");
            buyer.Do("type " + Market + "market/Input/ss1 " + Erase + word);
            buyer.Do("click " + Market + "market/b_search");
            buyer.Until(Market + "market/l_count \"" + matching + "/" + matching + "\"");
            buyer.Do("wait 0.2");
            int stones = Count(buyer.Character, sheet);
            buyer.Do("click " + OnSale + "item(Clone)/b2");
            buyer.Until("[window] PAF_Affirm");
            buyer.Do("wait 0.2");
            buyer.Do("click PAF_Affirm/Anchor/Window/b2");
            // The bought listing leaves the filtered list, for example 0/1 when only one matched.
            buyer.Until(Market + "market/l_count \"" + (matching - 1) + "/" + matching + "\"");
            // The buyer pays the listing's price of 7 and gains one of the first listed item's
            // sheet.
            Assert.Equal(blue - 7, buyer.Character.Money[(int)T3MoneyType.UNBOUND_YUANBAO]);
            Assert.Equal(stones + 1, Count(buyer.Character, sheet));
            buyer.Do("click " + Market + "b_close");
        }

        // The seller sees the sale and collects the proceeds: a mail with them.
        w.Until(Mine + "item(Clone)/l4 \"Sold\"");
        w.Do("wait 0.2");
        w.Do("click " + Mine + "item(Clone)/b_collect");
        // Collecting removes the sold listing, leaving one of ten.
        w.Until(Market + "mine/l_count \"1/10\"");
        for (int i = 0; i < 20 && w.Character.Mails.Count == 0; i++) w.Do("wait 0.1");
        ShopMail sale = w.Character.Mails.Single(m => m.Title == "Sale: " + listed);
        // The proceeds come as a mail titled "Sale: " plus the item name, carrying the full 7 as
        // one yuanbao.sitem attachment.
        Assert.Equal(new KeyValuePair<string, uint>("yuanbao.sitem", 7), sale.Attachments.Single());

        // The other listing comes back to the bag.
        int own = Count(w.Character, otherSheet);
        // Cancelling the unsold listing returns its item to the bag and empties the page (0/10).
        w.Do("click " + Mine + "item(Clone)/b_cancel");
        w.Until(Market + "mine/l_count \"0/10\"");
        Assert.Equal(own + 1, Count(w.Character, otherSheet));
        w.Do("click " + Market + "b_close");
        Assert.DoesNotContain("[window] PCn_Consignment", w.Screen);
    }

    [Fact]
    public void T7_Market_NoEleventhListing()
    {
        OpenMarket(w);
        w.Do("click " + Market + "lv1/t_mine");
        // Ten listings at price 3; each waits for its count so that the next add starts from a
        // settled page.
        for (int i = 1; i <= 10; i++)
        {
            List(w, 3);
            w.Until(Market + "mine/l_count \"" + i + "/10\"");
        }
        w.Do("type " + Market + "mine/Input/ss1 " + Erase + "3");
        w.Do("click " + Market + "mine/b_add");
        // The eleventh add is refused before the selection window opens.
        w.Until("You already have 10 items on sale.");
        Assert.DoesNotContain("[window] PSl_Select", w.Screen);
        w.Do("click " + Market + "b_close");
    }

    [Fact]
    public void T8_Lottery_DrawInTheChosenCurrency()
    {
        const string Lottery = "PXY_XianYun/Anchor/Window/";
        // Menu -> Gamble -> Enter: DUNGN:ENTER for the lottery dungeon, whose run (type SingleGameble) opens the window.
        w.Do("click MainWindow/PMe_menu/Anchor/Window/Anchor/it11/b1");
        w.Until("[window] PXN_XianyunNotice");
        w.Do("wait 0.2");
        w.Do("click PXN_XianyunNotice/Anchor/Window/b1");
        // Up to 20 s for the map change; the cost text is rendered without a space, as "costs5".
        w.Until(Lottery + "lv2/l3/rich_text \"A draw costs5\"", 20f);
        w.Do("wait 0.5");
        // Map 11 is where the lottery window runs; the test returns to map 1 at the end.
        Assert.Equal((ushort)11, w.Character.MapId);

        // Nothing chosen to pay with.
        w.Do("click " + Lottery + "lv2/ro1");
        w.Shows(Lottery + "lv2/ro1 [ ]");
        w.Do("click " + Lottery + "b1");
        w.Until("Choose what to pay with first.");

        // Red ticked, then Blue: one choice, and the draw takes blue.
        w.Do("click " + Lottery + "lv2/ro1");
        long blue = Money(w.Character, T3MoneyType.UNBOUND_YUANBAO), red = Money(w.Character, T3MoneyType.BOUND_YUANBAO);
        Func<int> spoils = () => w.Character.Spoils.Sum(s => s.Value);
        int bag = spoils();
        // Ticking blue unticks red (one choice) and raises the cost to 10.
        w.Do("click " + Lottery + "lv2/ro2");
        w.Shows(Lottery + "lv2/ro1 [ ]");
        w.Shows(Lottery + "lv2/l3/rich_text \"A draw costs10\"");
        // Two draws at 10 blue: blue falls by 20, red stays, and two spoils are added.
        w.Do("click " + Lottery + "b1");
        w.Do("click " + Lottery + "b1");
        // The server takes the price before it adds the spoils: wait for both.
        for (int i = 0; i < 20 && (Money(w.Character, T3MoneyType.UNBOUND_YUANBAO) > blue - 20 || spoils() < bag + 2); i++) w.Do("wait 0.1");
        Assert.Equal(blue - 20, Money(w.Character, T3MoneyType.UNBOUND_YUANBAO));
        Assert.Equal(red, Money(w.Character, T3MoneyType.BOUND_YUANBAO));
        Assert.Equal(bag + 2, spoils());
        string[] rows = { "Lucky stone", "Jade", "Iron Ore", "Small Heal Potion" };
        // The first spoil must be one of the four rows named here.
        KeyValuePair<uint, int> first = w.Character.Spoils[0];
        string name = GameService.ItemRows[first.Key].UIName;
        Assert.Contains(name, rows);

        // Friend points: 12 at the start, 10 a draw.
        long points = w.Character.Riches["USER:POINTS0:POINTVALUE"];
        w.Do("click " + Lottery + "lv2/ro3");
        w.Shows(Lottery + "lv2/ro2 [ ]");
        w.Do("click " + Lottery + "b1");
        for (int i = 0; i < 20 && spoils() < bag + 3; i++) w.Do("wait 0.1");
        Assert.Equal(points - 10, w.Character.Riches["USER:POINTS0:POINTVALUE"]);
        Assert.Equal(bag + 3, spoils());

        w.Do("click " + Lottery + "b2");
        // b2 opens the capture window, which lists the spoils, the first by name.
        w.Until("PCt_Capture/Anchor/Window/pack/sv/ExUIGrid/it0(Clone)/l1 \"" + name + "\"");
        w.Do("wait 0.2");
        w.Do("click PCt_Capture/Anchor/Window/pack/b_quxiao");
        Gone("[window] PCt_Capture");
        // Leaving asks for confirmation; b2 of the message box confirms, and the character returns
        // to map 1.
        w.Do("click " + Lottery + "bquit");
        w.Until("Leave the lottery?");
        w.Do("wait 0.2");
        w.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
        Gone("[window] PXY_XianYun");
        for (int i = 0; i < 50 && w.Character.MapId != 1; i++) w.Do("wait 0.1");
        Assert.Equal((ushort)1, w.Character.MapId);
    }
}
