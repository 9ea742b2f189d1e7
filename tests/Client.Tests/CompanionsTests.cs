using System;
using System.Collections.Generic;
using System.Linq;
using FenteDex;
using GameServer;
using Xunit;

/// <summary>Pets and mounts (S.G1-S.G8) through the HUD of a client in the world: the fighting pet, choosing it, its
/// tooltip, recasting, feeding and advancing; the mount list.</summary>
public class CompanionsTests : IClassFixture<InWorld>
{
    readonly InWorld w;

    public CompanionsTests(InWorld world) { w = world; }

    const string Pet = "PMW_MagicWeapon/Anchor/Window/";
    const string Select = "PMS_MagicSelect/Anchor/Window/";
    const string Upgrade = "PMU_MagicUpgrade/Anchor/Window/";
    const string LingQi = "USER:POINTS1:POINTVALUE";

    GameServer.Pet Find(string sheet, int level)
    {
        GameService.PetRow row = GameService.PetRowByPath(sheet);
        return w.Character.Pets.FirstOrDefault(p => p.Sheet == row.Id && p.Level == level);
    }

    /// <summary>Money for the test's costs; the spirit herb it gives sends the bag and money to the client.</summary>
    void AddMoney(long amount)
    {
        w.Character.Money[(int)T3MoneyType.UNBOUND_MONEY] += amount;
        Assert.True(GameService.GiveItem(w.AccountName, GameService.ItemRowByName("spirit_herb").Id, 1));
        w.Do("wait 0.5");
    }

    /// <summary>The crane as the server keeps it: green at level 3, or blue at level 1 once advanced.</summary>
    void Crane(out string name, out string level, out int quality)
    {
        bool blue = Find("blue_crane", 1) != null;
        name = blue ? "Blue Crane" : "Green Crane";
        level = blue ? "Lv.1/20" : "Lv.3/3";
        quality = blue ? 3 : 2;
    }

    void OpenPets()
    {
        // After a map change the head's avatar may have to switch the HUD from the chat group's buttons to the menu.
        w.Until("MainWindow/PPH_PlayerHead/Anchor/Window/ss1", 15f);
        if (!w.Screen.Contains("PMe_menu/Anchor/Window/t_magic")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until("PMe_menu/Anchor/Window/t_magic");
        w.Do("click MainWindow/PMe_menu/Anchor/Window/t_magic");
        w.Until("[window] PMW_MagicWeapon");
        w.Do("wait 0.5");
    }

    void ClosePets()
    {
        w.Do("click " + Pet + "xs/b5");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PMW_MagicWeapon", w.Screen);
    }

    /// <summary>The select window's row of the pet of that name and level text ("Lv.3/3").</summary>
    string Row(string name, string level)
    {
        List<string> lines = w.Screen.Split('\n').Where(l => l.Contains(Select + "lv1/item(Clone)/")).ToList();
        int k = -1;
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("/rl1 \"")) k++;
            if (lines[i].Contains("/rl1 \"") && lines[i].Contains(">" + name + "<") 
                && lines.Skip(i + 1).Take(2).Any(l => l.Contains("/l1 \"" + level + "\"")))
                return Select + "lv1/item(Clone)#" + k + "/";
        }
        Assert.Fail(name + " " + level + " not listed\n" + w.Screen);
        return null;
    }

    /// <summary>From the pet window: choose the fighting pet in the select window.</summary>
    void Choose(string name, string level)
    {
        w.Do("click " + Pet + "xs/b2");
        w.Until("[window] PMS_MagicSelect");
        w.Do("click " + Row(name, level) + "b1");
        w.Until(Pet + "xs/xx/l1 \"<S=TipNameLv" + (name == "Green Crane" ? 2 : name == "Blue Crane" ? 3 : 1) + ">" + name);
        w.Do("wait 0.5");
    }

    // S.G1, S.G2, S.G6: the pet window shows the fighting pet; the select window's Info shows a pet's tooltip, its
    // choose button makes it the fighting pet (MAGIC_WEAPON:ACTIVE).
    [Fact]
    public void ChooseTheFightingPetAndSeeItsTooltip()
    {
        string name, level;
        int quality;
        Crane(out name, out level, out quality);
        OpenPets();
        Choose("White Fox", "Lv.4/10");
        w.Shows(Pet + "xs/xx/l2 \"4/10\"");
        w.Do("click " + Pet + "xs/b2");
        w.Until("[window] PMS_MagicSelect");
        string crane = Row(name, level);
        w.Do("click " + crane + "b2");
        w.Until("[window] PPT_PetTips");
        w.Shows("PPT_PetTips/Anchor/Window/ob/rl1 \"<S=TipNameLv" + quality + ">" + name);
        w.Shows("PPT_PetTips/Anchor/Window/ob/l4 \"" + level.Substring(3, 1) + "\"");
        w.Shows("PPT_PetTips/Anchor/Window/ob/l2 \"Support\"");
        w.Do("wait 0.3");
        w.Do("click PPT_PetTips/Anchor/Window/ob/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PPT_PetTips", w.Screen);
        w.Do("click " + crane + "b1");
        w.Until(Pet + "xs/xx/l1 \"<S=TipNameLv" + quality + ">" + name);
        w.Shows(Pet + "xs/xx/l2 \"" + level.Substring(3) + "\"");
        Assert.DoesNotContain("[window] PMS_MagicSelect", w.Screen);
        Assert.DoesNotContain("[window] PPT_PetTips", w.Screen);
        Assert.Equal(Find(quality == 2 ? "green_crane" : "blue_crane", quality == 2 ? 3 : 1).Id, w.Character.ActivePetId);
        Choose("White Fox", "Lv.4/10");
        ClosePets();
    }

    // S.G3: a green pet's skills are recast for its row's LingQi and money (too little LingQi is refused on the screen);
    // a white pet's recast button stays disabled (the server refuses one too).
    [Fact]
    public void RecastTakesTheRowsLingQiAndMoney()
    {
        Character c = w.Character;
        AddMoney(50);
        c.Riches[LingQi] += 5;
        OpenPets();
        Choose("White Fox", "Lv.4/10");
        w.Do("click " + Pet + "gjcz/sx/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
        string name, level;
        int quality;
        Crane(out name, out level, out quality);
        Choose(name, level);
        w.Shows(Pet + "gjcz/rl1 \"5<I=");
        // Enough silver and no LingQi: refused with the LingQi message.
        long had = c.Riches[LingQi];
        c.Riches[LingQi] = 0;
        w.Do("click " + Pet + "gjcz/sx/b1");
        w.Do("wait 0.3");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Until("Not enough LingQi.");
        c.Riches[LingQi] = had;
        w.Do("wait 0.6");
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY], lingQi = c.Riches[LingQi];
        w.Do("click " + Pet + "gjcz/sx/b1");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        for (int i = 0; i < 50 && c.Riches[LingQi] == lingQi; i++) w.Do("wait 0.1");
        Assert.Equal(lingQi - 5, c.Riches[LingQi]);
        Assert.Equal(money - 50, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        Choose("White Fox", "Lv.4/10");
        ClosePets();
    }

    // S.G4: feeding the fighting pet: no food chosen is refused on the screen; a chosen food pet is previewed and eaten.
    [Fact]
    public void FeedTheFightingPet()
    {
        Character c = w.Character;
        AddMoney(20);
        OpenPets();
        Choose("White Fox", "Lv.4/10");
        GameServer.Pet fox = Find("white_fox", 4);
        int pets = c.Pets.Count;
        w.Do("click " + Pet + "gjcz/sx/b2");
        w.Until("[window] PMU_MagicUpgrade");
        w.Do("click " + Upgrade + "shengji/b2");
        w.Do("wait 0.5");
        Assert.Equal(pets, c.Pets.Count);
        w.Do("click " + Upgrade + "shengji/b1");
        w.Until("[window] PMS_MagicSelect");
        Assert.DoesNotContain("item(Clone)/l1 \"Lv.4/10\"", w.Screen);
        w.Do("click " + Row("White Fox", "Lv.2/10") + "b1");
        w.Do("click " + Select + "b2");
        w.Until(Upgrade + "shengji/xiangqing/shuxing1/l2 \"4\"");
        w.Until(Upgrade + "shengji/xiangqing/p1/center \"40/200\"");
        w.Do("click " + Upgrade + "shengji/b2");
        w.Do("wait 0.3");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        for (int i = 0; i < 50 && c.Pets.Count == pets; i++) w.Do("wait 0.1");
        Assert.Equal(pets - 1, c.Pets.Count);
        Assert.Equal(40, fox.Exp);
        w.Until(Pet + "xs/p1/center \"40/200\"");
        if (w.Screen.Contains("[window] PMU_MagicUpgrade")) w.Do("click " + Upgrade + "b5");
        ClosePets();
    }

    // S.G5: a pet at its top level advances into its row's advance sheet for a white fox, a spirit herb and the money.
    [Fact]
    public void AdvanceAPetAtItsTopLevel()
    {
        Character c = w.Character;
        AddMoney(100);
        OpenPets();
        Choose("Green Crane", "Lv.3/3");
        GameServer.Pet crane = Find("green_crane", 3);
        int pets = c.Pets.Count;
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        w.Shows(Pet + "gjcz/sx/b2 \"Advance\"");
        w.Do("click " + Pet + "gjcz/sx/b2");
        w.Until("[window] PMU_MagicUpgrade");
        w.Until(Upgrade + "jinhua/xiangqing/rl2 \"<S=TipNameLv3>Blue Crane");
        w.Until(Upgrade + "jinhua/xiangqing/shuxing2/l2 \"8\"");
        w.Do("wait 0.3");
        w.Do("click " + Upgrade + "jinhua/b1");
        w.Do("wait 0.3");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        for (int i = 0; i < 50 && c.Pets.Count == pets; i++) w.Do("wait 0.1");
        Assert.Equal(GameService.PetRowByPath("blue_crane").Id, crane.Sheet);
        Assert.Equal(pets - 1, c.Pets.Count);
        Assert.Equal(money - 100, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        w.Until(Pet + "xs/xx/l2 \"1/20\"");
        if (w.Screen.Contains("[window] PMU_MagicUpgrade")) w.Do("click " + Upgrade + "b5");
        Choose("White Fox", "Lv.4/10");
        ClosePets();
    }

    // S.G8: the mount window (opened by nothing on the screen: the GM command shwin) lists the two mounts; a click on one
    // makes it the active mount (ANIMALS:MOUNT_ACTIVE).
    [Fact]
    public void ChooseTheActiveMount()
    {
        const string Chat = "PC2_Chat/Anchor/Window/";
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 shwin PMo_Mount on");
        w.Do("click " + Chat + "b1");
        w.Until("[window] PMo_Mount");
        if (w.Screen.Contains("[window] PC2_Chat")) w.Do("click " + Chat + "b2");
        w.Until("\"White Tiger\"");
        w.Shows("\"Brown Horse\"");
        w.Do("click White Tiger");
        w.Until("\"White Tiger(active)\"");
        Assert.Equal(1, w.Character.ActiveMount);
        w.Do("click PMo_Mount/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PMo_Mount", w.Screen);
    }

    // S.G7: the pet house. Elder Moss's "Pet house" row is refused below level 10; the pet window's pet house button
    // enters it (MAGIC_WEAPON:ENTER_PET_HOUSE: the house runs as a dungeon on map 9): its window lists the pets, the
    // fighting one marked (still after a hatch) and the phoenix egg with its hatching time; the help panel's Leave brings
    // the player back.
    [Fact]
    public void VisitThePetHouse()
    {
        const string House = "PPH_PetHouse/Anchor/Window/";
        Character c = w.Character;
        w.Do("touch Elder Moss");
        w.Until("[window] PQu3_Quest05", 15f);
        w.Do("wait 0.5");
        w.Do("click Pet house");
        w.Until("This service opens at a higher level.");
        Assert.Equal((ushort)1, c.MapId);
        OpenPets();
        w.Do("click " + Pet + "xs/b1");
        w.Until("[window] PPH_PetHouse", 15f);
        Assert.Equal((ushort)9, c.MapId);
        w.Until("[window] PPR_PetRadar");
        w.Until("MainWindow/PPH_PetHelp/Anchor/Window/it8/b1 \"Leave\"");
        w.Until(House + "lv1/item(Clone)/l1 \"(fighting)\"");
        w.Until("Golden Phoenix");
        w.Until(House + "lv1/item(Clone)/l1 \"hatching, ");
        GameServer.Pet phoenix = c.Pets.First(p => p.Sheet == GameService.PetRowByPath("golden_phoenix").Id);
        Assert.Equal((byte)1, phoenix.State);
        // The pets stand on their nests (placeholder models with a box), the resting ones by quality, level and hatch
        // time: a tap on the egg on nest 2 (the phoenix) opens its menu; Hatch now hatches it (KILL_HATCH_CD).
        string egg = PetAt("9.0,0.0,14.0");
        w.Do("wait 1");
        int eggs = c.Pets.Count(p => p.State == 1);
        w.Do("touch " + egg);
        w.Until(House + "menu/b2 \"Hatch now\"");
        w.Do("wait 0.5");
        w.Do("click " + House + "menu/b2");
        for (int i = 0; i < 100 && c.Pets.Count(p => p.State == 1) == eggs; i++) w.Do("wait 0.1");
        Assert.Equal(eggs - 1, c.Pets.Count(p => p.State == 1));
        // The fighting mark stays on the fox (the server sends the fighting pet only when it changes).
        w.Do("wait 1");
        Assert.Equal(c.Pets.First(p => p.Sheet == GameService.PetRowByPath("white_fox").Id && p.Level == 4).Id, c.ActivePetId);
        Assert.Matches(@"White Fox1\\nLv\.4</S>""\n(.*rich_text.*\n){2}.*item\(Clone\)/l1 ""\(fighting\)""", w.Screen);
        // Feed: a tap on a resting pet (nest 2, the phoenix just hatched), Feed, and the fighting pet eats it (SWALLOW, for money).
        AddMoney(100);
        int pets = c.Pets.Count;
        w.Do("touch " + PetAt("9.0,0.0,14.0"));
        w.Until(House + "menu/b1 \"Feed\"");
        w.Do("wait 0.5");
        w.Do("click " + House + "menu/b1");
        for (int i = 0; i < 100 && c.Pets.Count == pets; i++) w.Do("wait 0.1");
        Assert.Equal(pets - 1, c.Pets.Count);
        w.Do("wait 1");
        w.Do("click MainWindow/PPH_PetHelp/Anchor/Window/it8/b1");
        w.Until("[window] PMB_MessageBox");
        w.Do("wait 0.5");
        w.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
        w.Until("[window] PRa_Radar", 15f);
        Assert.Equal((ushort)1, c.MapId);
        Assert.DoesNotContain("[window] PPH_PetHouse", w.Screen);
    }

    /// <summary>The slot of the pet standing at that place: another object (one at the player's feet) may hold a lower slot.</summary>
    string PetAt(string place)
    {
        w.Until("pet \"\" at " + place, 15f);
        return w.Screen.Split('\n').First(l => l.EndsWith("pet \"\" at " + place)).Split(' ')[1];
    }

    // N6: another player in the world, whose model (no art) is the placeholder bone asset with a box: a long press on
    // him asks FRIEND:SHOW_MENU and his function menu opens with his name; a tap selects him (the target shows).
    [Fact]
    public void LongPressOnAnotherPlayerOpensHisMenu()
    {
        using (InWorld b = new InWorld("player5", "Enno", host: w.Host))
        {
            w.Do("joystick right 1");  // a step off Enno (both came in at one spot), whose box the tap would share
            w.Do("wait 1.5");
            w.Do("longpress Enno");
            w.Until("FM_FunctionMenu/Anchor/Window/l1 \"Enno\"", 10f);
            w.Do("wait 0.2");
            w.Shows("Add friend");
            w.Do("click FM_FunctionMenu/Anchor/Window/bquit");
            w.Do("wait 0.5");
            w.Do("touch Enno");
            w.Do("wait 0.5");
            // The selection (outside a dungeon no target window shows): the user's selected slot is Enno's.
            var context = (System.Runtime.Loader.AssemblyLoadContext)typeof(FreshPlayer).GetField("mContext",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w.Player);
            Type controller = context.Assemblies.First(a => a.GetName().Name == "Client").GetType("FenteDex.UserController", true);
            object user = controller.GetField("mUser").GetValue(controller.GetMethod("GetInstance",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy, null, Type.EmptyTypes, null).Invoke(null, null));
            byte selection = (byte)user.GetType().GetProperty("Selection").GetValue(user);
            Assert.Contains("[entity] " + selection + " player \"Enno\"", w.Screen);
            w.Do("joystick left 1");
        }
    }

    // The pet window's help button (b_help) opens the pet's story guide (PSG_StoryGuide, key xian_chong of
    // storyGuide_zh-CN.xml): next shows its lines one by one, and after the last one the guide closes.
    [Fact]
    public void PetHelpShowsTheStoryGuideLineByLine()
    {
        const string Guide = "PSG_StoryGuide/Anchor/Window/";
        OpenPets();
        w.Do("click " + Pet + "b_help");
        w.Until(Guide + "text \"Your fighting pet fights at your side and grows with you.\"");
        w.Do("wait 0.5");
        w.Do("click Next");
        w.Until(Guide + "text \"Choose pet picks the one that fights;");
        w.Do("click " + Guide + "next");
        w.Until(Guide + "text \"Feed it a pet you can spare");
        w.Do("click " + Guide + "next");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PSG_StoryGuide", w.Screen);
        Assert.Contains("[window] PMW_MagicWeapon", w.Screen);
        ClosePets();
    }
}
