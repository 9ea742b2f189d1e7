using System;
using System.Text.RegularExpressions;
using FenteDex;
using GameServer;
using Xunit;

/// <summary>Bag, items and character (J1-J17) through the screen of one client in the world. Each test opens
/// what it needs from the HUD (player head, then the chat panel's buttons) and closes it again.</summary>
public class ItemsTests : IClassFixture<InWorld>, IClassFixture<SecondPlayer>, IDisposable
{
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string Bag = "PEQ_Equip/Anchor/Window/lv1/";
    const string Tips = "PTi_Tips/Anchor/Window/";

    readonly InWorld w;
    readonly SecondPlayer mSecond;

    public ItemsTests(InWorld world, SecondPlayer second) { w = world; mSecond = second; }

    /// <summary>After a failed test: closes what it left open, so that the next one finds the screen as it was.</summary>
    public void Dispose()
    {
        foreach (string close in new[] { "PIN_InputNum/Anchor/Window/lv1/b2", "PEm_Element/Anchor/Window/lv0/bquit", "PTi_Tips/Anchor/Window/Equip/lv1/b1",
            "PTi_Tips/Anchor/Window/Object/lv1/b1", "PES_EquipSuggestion/Anchor/Window/b1", "PAT_attribute/Anchor/Window/lv0/bquit",
            "PEQ_Equip/Anchor/Window/lv0/bquit" })
        {
            if (w.Screen.Contains("button " + close + " ")) w.Player.Do("click " + close);
        }
        if (w.Screen.Contains("[window] PTo_Tooltips")) w.Player.Do("touch 5 5");
        if (w.Screen.Contains("button PQU_Quest/Anchor/Window/lv0/bquit ")) w.Player.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
        w.Player.Do("wait 0.3");
    }

    // ---- helpers ----

    Character Me { get { return w.Character; } }

    static uint Id(string name) { return GameService.ItemRowByName(name).Id; }

    int BagCount(string name) { return GameService.CountItem(Me, Id(name)); }

    void OpenFromHud(string button, string window)
    {
        if (!w.Screen.Contains(Group + button)) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until(Group + button);
        w.Do("click " + Group + button);
        w.Until("[window] " + window);
        w.Do("wait 0.5");
    }

    void OpenBag() { OpenFromHud("t_things", "PEQ_Equip"); }

    void CloseBag()
    {
        w.Do("click PEQ_Equip/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PEQ_Equip", w.Screen);
    }

    /// <summary>The path of the bag cell that shows an item name (a bound item's name ends in "(bound)").</summary>
    string Cell(string uiName)
    {
        Match m = Regex.Match(w.Screen, @"button (PEQ_Equip/\S+/ExUIGrid/it\d+)/b1 """ + Regex.Escape(uiName) + @"(?:\(bound\))?""");
        Assert.True(m.Success, uiName + " not in the bag\n" + w.Screen);
        return m.Groups[1].Value;
    }

    /// <summary>Clicks the bag cell of an item (by its text: the clones of the first cell share the template's name).</summary>
    void ShowTip(string uiName)
    {
        Match m = Regex.Match(w.Screen, @"button PEQ_Equip/\S+/ExUIGrid/it\d+/b1 ""(" + Regex.Escape(uiName) + @"(?:\(bound\))?)""");
        Assert.True(m.Success, uiName + " not in the bag\n" + w.Screen);
        w.Do("click " + m.Groups[1].Value);
        w.Until("[window] PTi_Tips");
    }

    void CloseTip()
    {
        if (w.Screen.Contains("[window] PTi_Tips"))
        {
            string layout = w.Screen.Contains(Tips + "Equip/lv1/b1") ? "Equip" : "Object";
            w.Do("click " + Tips + layout + "/lv1/b1");
            w.Do("wait 0.3");
        }
        Assert.DoesNotContain("[window] PTi_Tips", w.Screen);
    }

    void Tip(string uiName)
    {
        ShowTip(uiName);
        w.Do("wait 0.3");
    }

    /// <summary>J1: the bag shows the starting items with their counts, level and role, the bag's fill and the
    /// equipped gear.</summary>
    [Fact]
    public void J1_ViewBag()
    {
        OpenBag();
        w.Until(Cell("Iron Ore") + "/it1 \"" + BagCount("iron_ore") + "\"");
        w.Shows(Cell("Chain Mail") + "/$l2 \"Lv 10\"");
        w.Shows(Cell("Spirit Herb") + "/b1 \"Spirit Herb(bound)\"");
        int filled = 0;
        foreach (int slot in Me.BagIndex) if (slot < Character.BagSlots) filled++;
        w.Shows(Bag + "pack/$l1 \"" + filled + "/90\"");
        // The worn sword and robe: their slots show the item level.
        w.Shows(Bag + "equip/t1/it1/llv \"LV.1\"");
        Assert.Equal("wooden_sword.sitem", GameService.Worn(Me, 0, 0).Name);
        CloseBag();
    }

    /// <summary>J3: a bag cell opens the tooltip with the row's text and price; an equipment item is compared with the
    /// worn one.</summary>
    [Fact]
    public void J3_InspectItem()
    {
        OpenBag();
        Tip("Iron Ore");
        w.Shows(Tips + "Object/ob/rl1/rich_text \"A lump of ore.\"");
        w.Shows(Tips + "Object/ob/rl1/rich_text \"Sell price: 1\"");
        w.Shows(Tips + "Object/lv1/b2 \"Use\"");
        CloseTip();
        Tip("Iron Sword");
        w.Shows(Tips + "Equip/lv1/b2 \"Put on\"");
        w.Shows(Tips + "Equip(Clone)/lv0/Label \"Equipped\"");
        w.Shows(Tips + "Equip(Clone)/ob/rl1/rich_text \"Wooden Sword\"");
        CloseTip();
        CloseBag();
    }
    /// <summary>The item names of the bag cells, in the order the screen lists them.</summary>
    System.Collections.Generic.List<string> ScreenBag()
    {
        System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
        foreach (Match m in Regex.Matches(w.Screen, @"button PEQ_Equip/\S+/ExUIGrid/it\d+/b1 ""([^""]*)""")) names.Add(m.Groups[1].Value.Replace("(bound)", ""));
        return names;
    }

    /// <summary>J2: Tidy packs the bag on the server (like items joined, weapons first, best class first); the screen
    /// shows the joined stacks.</summary>
    [Fact]
    public void J2_TidyBag()
    {
        OpenBag();
        int herbs = BagCount("spirit_herb");
        w.Do("click " + Bag + "pack/b_tidy");
        w.Do("wait 1");
        // The herb's two stacks joined: nothing gained, no loot notice (J13: a pick-up shows one).
        Assert.DoesNotContain("rich_text \"Spirit Herb\"", w.Screen);
        System.Collections.Generic.List<string> server = new System.Collections.Generic.List<string>();
        bool gap = false;
        int lastType = -1;
        foreach (int slot in Me.BagIndex)
        {
            if (slot >= Character.BagSlots) { gap = true; continue; }
            Assert.False(gap, "an item after an empty place");
            ItemRow row = GameService.ItemRows[Me.Items[slot].Sheet];
            Assert.True(row.Type >= lastType, "not ordered by type");
            lastType = row.Type;
            server.Add(row.UIName);
        }
        System.Collections.Generic.List<string> screen = ScreenBag();
        screen.Sort();
        server.Sort();
        Assert.Equal(server, screen);
        w.Shows(Cell("Spirit Herb") + "/it1 \"" + herbs + "\"");
        CloseBag();
    }

    /// <summary>J4: Use consumes a book, opens the traveller's pack into its contents, uses a chosen count of a stack
    /// (quantity input), and is refused for an item above the character's level.</summary>
    [Fact]
    public void J4_UseItem()
    {
        OpenBag();
        if (BagCount("sword_manual") == 0) GameService.GiveItem(w.AccountName, Id("sword_manual"), 1);
        w.Do("wait 0.5");
        Tip("Sword Manual");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Do("wait 0.5");
        Assert.Equal(0, BagCount("sword_manual"));
        Assert.DoesNotContain("\"Sword Manual\"", w.Screen);

        int water = BagCount("spring_water");
        if (BagCount("traveller_pack") == 0) GameService.GiveItem(w.AccountName, Id("traveller_pack"), 1);
        w.Do("wait 0.5");
        Tip("Traveller's Pack");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Do("wait 0.5");
        Assert.Equal(0, BagCount("traveller_pack"));
        Assert.Equal(water + 2, BagCount("spring_water"));

        // Several at once: the quantity input for a stack.
        if (BagCount("rice_cake") < 3) GameService.GiveItem(w.AccountName, Id("rice_cake"), 3);
        w.Do("wait 0.5");
        int cakes = BagCount("rice_cake");
        Tip("Rice Cake");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Until("[window] PIN_InputNum");
        w.Do("wait 0.3");
        w.Do("click PIN_InputNum/Anchor/Window/lv2/b+");
        w.Do("wait 0.3");
        w.Do("click PIN_InputNum/Anchor/Window/lv2/b+");
        w.Do("wait 0.3");
        w.Shows("input PIN_InputNum/Anchor/Window/lv2/Input/ss1 \"3\"");
        w.Do("click PIN_InputNum/Anchor/Window/lv1/b1");
        w.Do("wait 0.5");
        Assert.Equal(cakes - 3, BagCount("rice_cake"));
        w.Until(Cell("Rice Cake") + "/it1 \"" + (cakes - 3) + "\"");
        CloseTip();

        // Above the character's level: refused, nothing used.
        int great = BagCount("great_heal_potion");
        Tip("Great Heal Potion");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Do("wait 0.5");
        Assert.Equal(great, BagCount("great_heal_potion"));
        CloseTip();
        CloseBag();
    }

    /// <summary>J5: Put on moves a bag item into its equipment place (the worn one goes back to the bag); an item above
    /// the character's level is refused.</summary>
    [Fact]
    public void J5_Equip()
    {
        OpenBag();
        if (BagCount("leather_cap") == 0 && GameService.Worn(Me, 1, 1) == null) GameService.GiveItem(w.AccountName, Id("leather_cap"), 1);
        w.Do("wait 0.5");
        if (GameService.Worn(Me, 1, 1) == null)
        {
            Tip("Leather Cap");
            w.Do("click " + Tips + "Equip/lv1/b2");
            w.Do("wait 0.5");
        }
        Assert.Equal("leather_cap.sitem", GameService.Worn(Me, 1, 1).Name);
        w.Until(Bag + "equip/t1/it6/llv \"LV.1\"");

        ItemRow chest = GameService.Worn(Me, 1, 6);
        Tip("Chain Mail");
        w.Do("click " + Tips + "Equip/lv1/b2");
        w.Do("wait 0.5");
        Assert.Same(chest, GameService.Worn(Me, 1, 6));
        Assert.True(BagCount("chain_mail") > 0);
        CloseTip();
        CloseBag();
    }

    /// <summary>J6: on PC a click on a worn item's slot takes it off into the bag.</summary>
    [Fact]
    public void J6_Unequip()
    {
        OpenBag();
        if (GameService.Worn(Me, 1, 6) == null)
        {
            Tip("Cloth Robe");
            w.Do("click " + Tips + "Equip/lv1/b2");
            w.Do("wait 0.5");
        }
        Assert.Equal("cloth_robe.sitem", GameService.Worn(Me, 1, 6).Name);
        int robes = BagCount("cloth_robe");
        w.Shows(Bag + "equip/t1/it7/llv \"LV.1\"");
        w.Do("click " + Bag + "equip/t1/it7/b1");
        w.Do("wait 0.5");
        Assert.Null(GameService.Worn(Me, 1, 6));
        Assert.Equal(robes + 1, BagCount("cloth_robe"));
        Cell("Cloth Robe");
        Assert.DoesNotContain(Bag + "equip/t1/it7/llv \"LV.1\"", w.Screen);
        CloseBag();
    }

    /// <summary>J8: Sell in the tooltip sells the stack at the row's price, the money grows by it and the toast shows
    /// it; a bound item is refused.</summary>
    [Fact]
    public void J8_SellItem()
    {
        OpenBag();
        if (BagCount("iron_ore") == 0) GameService.GiveItem(w.AccountName, Id("iron_ore"), 4);
        w.Do("wait 0.5");
        long money = Me.Money[0];
        int ore = BagCount("iron_ore");
        Tip("Iron Ore");
        w.Do("click " + Tips + "Object/lv1/b3");
        w.Until("[window] PCt_Congratulations");
        w.Shows("Sold for " + ore);
        Assert.Equal(money + ore * GameService.ItemRowByName("iron_ore").SellPrice, Me.Money[0]);
        Assert.Equal(0, BagCount("iron_ore"));

        int herbs = BagCount("spirit_herb");
        CloseTip();
        Tip("Spirit Herb");
        w.Do("click " + Tips + "Object/lv1/b3");
        w.Do("wait 0.5");
        Assert.Equal(herbs, BagCount("spirit_herb"));
        CloseTip();
        CloseBag();
    }

    /// <summary>J13: the Small Heal Potion on the ground, tapped and picked up, joins the stack the bag holds since the
    /// login: the stack grew, and its loot notice shows for a while.</summary>
    [Fact]
    public void J13_LootNotice()
    {
        int potions = BagCount("small_heal_potion");
        w.Until("item \"Small Heal Potion\"");
        w.Do("touch \"Small Heal Potion\"");
        w.Until("[window] PEM_EquipMessage", 10f);
        w.Until("/rl1/rich_text \"Small Heal Potion\"", 2f);
        Assert.Equal(potions + 1, BagCount("small_heal_potion"));
        w.Do("wait 3.5");
        Assert.DoesNotContain("[window] PEM_EquipMessage", w.Screen);
    }

    /// <summary>J15: the character sheet shows the characteristics and battle properties the server computes from the
    /// level and the worn items; its b2 opens the special properties.</summary>
    [Fact]
    public void J15_Attributes()
    {
        OpenFromHud("t_player", "PAT_attribute");
        int[] ch, bp;
        int score;
        GameService.Attributes(Me, out ch, out bp, out score);
        w.Shows("PAT_attribute/Anchor/Window/lv1/at1/l3 \"" + ch[0] + "\"");
        w.Shows("PAT_attribute/Anchor/Window/lv1/equip/t2/rl1 \"" + score + "\"");
        w.Shows("PAT_attribute/Anchor/Window/lv1/at2/l1 \"" + bp[2] + "-" + bp[0] + "\"");
        // The energy has a score label of its own (l9), shown and kept up to date while the sheet is open.
        w.Shows("PAT_attribute/Anchor/Window/lv1/at1/l9 \"" + Me.Energy + "\"");
        GameService.SetEnergy(Accounts.Shared.Find(w.AccountName), 37);
        w.Until("PAT_attribute/Anchor/Window/lv1/at1/l9 \"37\"");
        // b2: the special properties the server computes (l2 shows the force of state 8, l9 the resistance of state 11).
        int[] force, fend;
        GameService.SpecialProperties(Me, out force, out fend);
        Assert.NotEqual(force[8], force[9]);
        w.Do("click PAT_attribute/Anchor/Window/b2");
        w.Until("[window] PEm_Element");
        w.Until("PEm_Element/Anchor/Window/lv1/at3/l2 \"" + force[8] + "\"");
        w.Shows("PEm_Element/Anchor/Window/lv1/at3/l3 \"" + force[9] + "\"");
        w.Shows("PEm_Element/Anchor/Window/lv1/at3/l9 \"" + fend[11] + "\"");
        w.Do("click PEm_Element/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PEm_Element", w.Screen);
        w.Do("click PAT_attribute/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PAT_attribute", w.Screen);
    }

    /// <summary>J17: a better sword arriving in the bag brings the suggestion; Equip puts it on.</summary>
    [Fact]
    public void J17_EquipSuggestion()
    {
        Assert.Equal("wooden_sword.sitem", GameService.Worn(Me, 0, 0).Name);
        string better = "bronze_sword";
        Assert.True(GameService.GiveItem(w.AccountName, Id(better), 1));
        w.Until("[window] PES_EquipSuggestion");
        // The suggestion shows the better item's battle score.
        w.Until("PES_EquipSuggestion/Anchor/Window/rl1 \"" + GameService.ItemRowByName(better).Weight + "\"");
        w.Do("click PES_EquipSuggestion/Anchor/Window/b2");
        w.Do("wait 0.5");
        Assert.Equal(better + ".sitem", GameService.Worn(Me, 0, 0).Name);
        Assert.DoesNotContain("[window] PES_EquipSuggestion", w.Screen);
    }

    /// <summary>J10: the checked cells go into the sell basket; Sell there sells them all and the money grows by their
    /// prices.</summary>
    [Fact]
    public void J10_SellBasket()
    {
        OpenBag();
        if (BagCount("small_heal_potion") == 0) GameService.GiveItem(w.AccountName, Id("small_heal_potion"), 3);
        if (BagCount("leather_cap") == 0) GameService.GiveItem(w.AccountName, Id("leather_cap"), 1);
        w.Do("wait 0.5");
        int potions = BagCount("small_heal_potion"), caps = BagCount("leather_cap");
        long money = Me.Money[0];
        w.Do("click " + Cell("Small Heal Potion") + "/Background");
        w.Do("click " + Cell("Leather Cap") + "/Background");
        w.Do("click " + Bag + "pack/b_sell");
        w.Until("[window] PSl_Sell");
        w.Do("wait 0.5");
        w.Shows("PSl_Sell/Anchor/Window/pack/l1 \"2\"");
        w.Shows("PSl_Sell/Anchor/Window/pack/rl1 \"" + (potions * 1 + 3) + "\"");
        w.Do("click PSl_Sell/Anchor/Window/pack/b_sell");
        // The cap is above the valuable class: the sale asks first.
        w.Until("[window] PAF_Affirm");
        w.Do("wait 0.3");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Until("[window] PCt_Congratulations");
        w.Shows("Sold for " + (potions * 1 + 3));
        Assert.DoesNotContain("[window] PSl_Sell", w.Screen);
        Assert.Equal(0, BagCount("small_heal_potion"));
        Assert.Equal(caps - 1, BagCount("leather_cap"));
        Assert.Equal(money + potions * 1 + 3, Me.Money[0]);
        CloseBag();
    }

    /// <summary>J11: Send in the tooltip opens the chat window with the item's link ($ and its bag slot) in the input;
    /// sent to World, both players read the item's name (an empty slot's link stays as typed).</summary>
    [Fact]
    public void J11_ShareLink()
    {
        InWorld b = mSecond.Get(w);
        OpenBag();
        Tip("Iron Sword");
        int slot = -1;
        for (int i = 0; i < Me.Items.Count; i++)
            if (Me.Items[i] != null && Me.Items[i].Sheet == Id("iron_sword") && Me.BagIndex.Contains(i)) slot = i;
        w.Do("click " + Tips + "Equip/lv1/b4");
        w.Until("[window] PC2_Chat");
        w.Shows("input PC2_Chat/Anchor/Window/input/ss1 \"$" + slot.ToString("000") + "\"");
        w.Do("wait 0.3");
        // The chat window takes the place of the bag (one of the exclusive windows).
        Assert.DoesNotContain("[window] PTi_Tips", w.Screen);
        Assert.DoesNotContain("[window] PEQ_Equip", w.Screen);
        w.Do("click PC2_Chat/Anchor/Window/tabs/t5");
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until("Arden: Iron Sword\"");
        b.Until("[World]Arden: Iron Sword");
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 \b\b\b\b\b\b\b\b$119");
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until("Arden: $119\"");
        w.Do("click PC2_Chat/Anchor/Window/b2");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PC2_Chat", w.Screen);
    }

    /// <summary>PTo_Tooltips: a sheet's tooltip, as the quest window shows it for a reward item (quest log, the quest's
    /// details, its first reward); a touch outside closes it.</summary>
    [Fact]
    public void SheetTooltip()
    {
        const string Task = "PTa_Task/Anchor/Window/", Quest = "PQU_Quest/Anchor/Window/";
        OpenFromHud("t_quest", "PTa_Task");
        Match row = Regex.Match(w.Screen, @"(PTa_Task/\S+/item\(Clone\))/l1 ""The Elder's Summons""");
        Assert.True(row.Success, w.Screen);
        w.Do("click " + row.Groups[1].Value + "/it1/b1");
        w.Until("[window] PQU_Quest");
        w.Do("wait 0.5");
        w.Do("click " + Quest + "lv1/q_content/it1/b1");
        w.Until("[window] PTo_Tooltips");
        w.Do("wait 0.3");
        w.Shows("PTo_Tooltips/Anchor/Window/ob(Clone)/rl1/rich_text \"Wooden Sword\"");
        w.Shows("PTo_Tooltips/Anchor/Window/ob(Clone)/rl1/rich_text \"A practice blade.\"");
        w.Do("touch 5 5");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PTo_Tooltips", w.Screen);
        w.Do("click " + Quest + "lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PQU_Quest", w.Screen);
        if (w.Screen.Contains("[window] PTa_Task")) w.Do("click " + Task + "pack/b_quxiao");
    }

    /// <summary>J16: another player's sheet. The request (MsgEntity.SendCharInfoGet) has no caller on screen, so the test
    /// sends it as that code would; the answer opens PCI_CharacterInformation, whose b2 shows the special properties and
    /// b3 asks for the gems (GEM:OBOTHER): the worn pieces' first holes open.</summary>
    [Fact]
    public void J16_OtherPlayer()
    {
        const string Pci = "PCI_CharacterInformation/Anchor/Window/", Pei = "PEI_ElementInformation/Anchor/Window/lv1/at3/",
            Gems = "PGe_GemOthers/Anchor/Window/";
        Account a = Accounts.Shared.Find("items-other") ?? Accounts.Shared.Register("items-other", Accounts.HashPassword("items-other", "secret1"), false);
        Character other = a.Characters.Count > 0 ? a.Characters[0] : Accounts.Shared.AddCharacter(a, GameService.NewCharacter("Cora", 1, 1));
        other.Level = 4;
        // Her weapon's and head's first gem holes are open, no gem in them.
        other.GemSlots = new System.Collections.Generic.List<GemSlotState>();
        for (int k = 0; k < 12 * 4; k++) other.GemSlots.Add(new GemSlotState { Enable = k == 0 || k == 4 });

        Type msg = null;
        foreach (System.Reflection.Assembly asm in ((System.Runtime.Loader.AssemblyLoadContext)typeof(FreshPlayer).GetField("mContext",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w.Player)).Assemblies)
            msg = msg ?? asm.GetType("T3MsgHandle.MsgEntity", false);
        msg.GetMethod("SendCharInfoGet").Invoke(null, new object[] { (ulong)other.RoleId });
        w.Until("[window] PCI_CharacterInformation");
        w.Until(Pci + "lv1/at1/l1 \"Cora\"");
        int[] force, fend;
        GameService.SpecialProperties(other, out force, out fend);

        w.Do("click " + Pci + "b2");
        w.Until("[window] PEI_ElementInformation");
        // The labels take the values in the order of their states (l2, l3, l5, l1... for force; l10, l11, l13, l9... resistance).
        w.Until(Pei + "l2 \"" + force[0] + "\"");
        w.Shows(Pei + "l3 \"" + force[1] + "\"");
        w.Shows(Pei + "l9 \"" + fend[3] + "\"");
        w.Do("click PEI_ElementInformation/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PEI_ElementInformation", w.Screen);

        w.Do("click " + Pci + "b3");
        w.Until("[window] PGe_GemOthers");
        w.Do("wait 1");
        // Cora wears a sword: its slot shows the piece, the helmet its name; no gems, no sums.
        w.Shows(Gems + "sv/ExUIGrid/it_1/TweenObj/it1/l1 \"Helmet\"");
        Assert.DoesNotContain(Gems + "sv/ExUIGrid/it_0/TweenObj/it1/l1 \"Weapon\"", w.Screen);
        w.Shows(Gems + "lv1/shuxing/l1 \"0\"");
        w.Do("click " + Gems + "lv0/b1");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PGe_GemOthers", w.Screen);
        w.Do("click " + Pci + "lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PCI_CharacterInformation", w.Screen);
    }

    /// <summary>Opens Elder Moss's shop from his menu (a world tap on him, then the menu's Shop row) and selects the
    /// first goods (Small Heal Potion, 10 silver), then Buy.</summary>
    void OpenBuy()
    {
        const string Shop = "PNS_NPCShop/Anchor/Window/";
        w.Do("wait 1");
        ShopsTests.ElderMossMenu(w, "Shop");
        w.Until(Shop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl1 \"Small Heal Potion\"");
        w.Do("wait 0.3");
        w.Do("click " + Shop + "sv/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/b1");
        w.Do("click " + Shop + "b5");
        w.Until("[window] PBu_Buy");
        w.Do("wait 0.3");
    }

    /// <summary>PBu_Buy from Elder Moss's shop: 25 silver (GM money) buy at most two potions at 10: Max gives 2, +
    /// beyond it is refused, - and + step the quantity, OK buys two at the goods' price.</summary>
    [Fact]
    public void ShopBuyTwo()
    {
        const string Buy = "PBu_Buy/Anchor/Window/", Chat = "PC2_Chat/Anchor/Window/";
        long silver = Me.Money[(int)T3MoneyType.UNBOUND_MONEY];
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 money " + (25 - silver));
        w.Do("click " + Chat + "b1");
        w.Do("wait 0.5");
        w.Do("click " + Chat + "b2");
        w.Do("wait 0.3");
        Assert.Equal(25, Me.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        int potions = BagCount("small_heal_potion");

        OpenBuy();
        w.Do("click " + Buy + "lv1/b3");
        w.Shows("input " + Buy + "lv2/Input/ss1 \"2\"");
        w.Do("wait 1.2");
        w.Do("click " + Buy + "lv2/b+");
        w.Until("That is as many as you can take.");
        w.Do("click " + Buy + "lv2/b-");
        w.Shows("input " + Buy + "lv2/Input/ss1 \"1\"");
        w.Do("click " + Buy + "lv2/b+");
        w.Shows("input " + Buy + "lv2/Input/ss1 \"2\"");
        w.Do("click " + Buy + "lv1/b1");
        for (int i = 0; i < 20 && BagCount("small_heal_potion") == potions; i++) w.Do("wait 0.1");
        Assert.Equal(potions + 2, BagCount("small_heal_potion"));
        Assert.Equal(5, Me.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        Assert.DoesNotContain("[window] PBu_Buy", w.Screen);
        w.Do("click PNS_NPCShop/Anchor/Window/b6");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PNS_NPCShop", w.Screen);
    }
}
