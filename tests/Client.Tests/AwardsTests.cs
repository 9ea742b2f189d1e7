using System;
using System.IO;
using System.Linq;
using FenteDex;
using GameServer;
using Xunit;

/// <summary>Money, VIP, recharge (unpaid), energy and awards (J37-J43, S.F1-S.F10) through the HUD of a client in the world.</summary>
public class AwardsTests : IClassFixture<InWorld>
{
    readonly InWorld w;

    public AwardsTests(InWorld world) { w = world; }

    /// <summary>A second client on the fixture's server with the other platform's HUD (client_config Platform 1: the
    /// player head's energy and VIP buttons); pay also opens the platform config's recharge window with two charges.</summary>
    InWorld Mobile(string account, string name, bool pay = false)
    {
        return new InWorld(account, name, host: w.Host, editData: root =>
        {
            string config = Path.Combine(root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<Platform>0</Platform>", "<Platform>1</Platform>"));
            if (!pay) return;
            string platform = Path.Combine(root, "Resources", "PlatFormCfg.xml");
            File.WriteAllText(platform, File.ReadAllText(platform)
                .Replace("<UseUI>false</UseUI>", "<UseUI>true</UseUI>").Replace("<OpenPay>false</OpenPay>", "<OpenPay>true</OpenPay>")
                .Replace("<mChargeList />", "<mChargeList><ChargeInfo><BlueDiamond>60</BlueDiamond><RMB>6</RMB><Info>60 blue diamonds</Info></ChargeInfo>"
                    + "<ChargeInfo><BlueDiamond>300</BlueDiamond><RMB>30</RMB><Info>300 blue diamonds</Info></ChargeInfo></mChargeList>"));
        });
    }

    const string Money = "MainWindow/PMo_Money/Anchor/Window/money/";
    const string Head = "MainWindow/PPH_PlayerHead/Anchor/Window/";
    const string Energy = "PGP_GainPower/Anchor/Window/";
    const string Vip = "PVP_Vip/Anchor/Window/";
    const string Award = "PAw_Award/Anchor/Window/";

    static string Label(string path, object value) { return path + " \"" + value + "\""; }

    // J37: the HUD's money panel shows the character's money and riches as the server keeps them.
    [Fact]
    public void MoneyPanelShowsTheRiches()
    {
        Character c = w.Character;
        var r = c.Riches;
        w.Until(Label(Money + "rl8", c.ZhenQi));
        w.Shows(Label(Money + "rl2", c.Money[(int)T3MoneyType.UNBOUND_MONEY]));
        w.Shows(Label(Money + "rl1", c.Money[(int)T3MoneyType.UNBOUND_YUANBAO]));
        w.Shows(Label(Money + "rl3", c.Money[(int)T3MoneyType.BOUND_YUANBAO]));
        w.Shows(Label(Money + "rl6", r["USER:PVP_HONOR"]));
        w.Shows(Label(Money + "rl9", r["USER:POINTS0:POINTVALUE"]));
        w.Shows(Label(Money + "rl4", r["USER:POINTS1:POINTVALUE"]));
    }

    // J40, S.F1 rule: energy bought for the bound yuanbao the window prices in (VIP 2 by the GM: three purchases; its two
    // VIP rewards pay 60); full energy is refused on screen; the energy daily task is claimable after a purchase; a
    // third purchase with too little bound yuanbao is refused on screen.
    [Fact]
    public void BuyEnergyWithBoundYuanbao()
    {
        using (InWorld m = Mobile("energy1", "Vigor"))
        {
            GuildTests.Gm(m, "vip 2");
            GuildTests.Gm(m, "energy 40");
            m.Until(Label(Head + "rl5", "40/100"));
            m.Do("click " + Head + "b_vip");
            m.Until("\"Claim\"");
            m.Do("wait 0.5");
            m.Do("click Claim");
            m.Until("\"Claimed\"");
            m.Do("click Claim");
            m.Until(Label(Money + "rl3", 10 + 50));
            m.Do("click " + Vip + "lv1/b_quit");
            Character c = m.Character;
            m.Do("click " + Head + "b_jiahao");
            m.Until(Label(Energy + "lv1/l3", "3 purchases left"));
            m.Shows(Label(Energy + "lv2/sv/ExUIGrid/it0/rl1", "20<I=1,30,30>#item_1:red</I>"));
            BuyEnergy(m);
            m.Until(Label(Energy + "lv1/pb2/l1", "100/100"));
            m.Until(Label(Money + "rl3", 60 - 20));

            // Full energy: refused with its message, nothing taken.
            BuyEnergy(m);
            m.Until("Your energy is full.");
            m.Do("click PPR_Prompt/Anchor/Window/b1");
            Assert.Equal(60 - 20, c.Money[(int)T3MoneyType.BOUND_YUANBAO]);
            m.Do("click " + Energy + "lv1/bquit");
            GuildTests.Gm(m, "energy 40");
            m.Do("click " + Head + "b_jiahao");
            m.Until(Label(Energy + "lv2/sv/ExUIGrid/it0/rl1", "40<I=1,30,30>#item_1:red</I>"));
            BuyEnergy(m);
            m.Until(Label(Money + "rl3", 0));
            m.Until(Label(Energy + "lv1/l3", "1 purchases left"));

            // The window's daily button: the energy task is claimable now (3 bound yuanbao).
            m.Do("click " + Energy + "lv2/sv/ExUIGrid/it2/b1");
            m.Until(Label(DailyRow + "/rl1", "Buy energy once today"));
            m.Do("wait 0.5");
            m.Do("click " + DailyRow + "#1/b_ok");
            m.Until(Label(Money + "rl3", 3));
            m.Do("click " + Activity + "lv1/b_quit");

            // The third purchase costs 80: too little bound yuanbao, refused with its message.
            GuildTests.Gm(m, "energy 40");
            m.Do("click " + Head + "b_jiahao");
            m.Until(Label(Energy + "lv2/sv/ExUIGrid/it0/rl1", "80<I=1,30,30>#item_1:red</I>"));
            BuyEnergy(m);
            m.Until("Not enough bound yuanbao.");
            m.Do("click PPR_Prompt/Anchor/Window/b1");
            Assert.Equal(3, c.Money[(int)T3MoneyType.BOUND_YUANBAO]);
            Assert.Equal(2, c.EnergyBought);
            Assert.Equal(40u, c.Energy);
            m.Do("click " + Energy + "lv1/bquit");
        }
    }

    /// <summary>The energy window's buy button and its price confirmation "Spend ...?" (PMB_MessageBox: the price sheet's
    /// energy row always asks).</summary>
    static void BuyEnergy(InWorld m)
    {
        m.Do("wait 0.5");
        m.Do("click Buy energy");
        m.Until("[window] PMB_MessageBox");
        m.Do("wait 0.3");
        m.Do("click Yes");
    }

    // J38, S.F8: a VIP level set by the GM (no payment), the VIP window's rows, two rewards claimed, the third not
    // reached; the row's recharge ends in "service not open" with the shipped platform config.
    [Fact]
    public void VipRewardsClaimedUpToTheVipLevel()
    {
        using (InWorld m = Mobile("vip1", "Regal"))
        {
            GameService.SetVip(Accounts.Shared.Find("vip1"), 2, 100);
            m.Until(Label(Head + "b_vip", 2));
            m.Do("click " + Head + "b_vip");
            m.Until(Label(Vip + "lv2/l1", 2));
            m.Shows("\"VIP 3: three more energy purchases a day\"");
            m.Shows(Label(Vip + "lv2/pb2/l1", "100/1000"));
            m.Do("wait 0.5");
            m.Do("click Claim");
            m.Until("\"Claimed\"");
            m.Do("click Claim");
            m.Until(Label(Money + "rl2", 500 + 1000));
            m.Shows(Label(Money + "rl3", 10 + 50));
            Character c = m.Character;
            Assert.Equal(new uint[] { 8101, 8102 }, c.AwardsTaken.OrderBy(x => x));
            Assert.Equal(10 + 50, c.Money[(int)T3MoneyType.BOUND_YUANBAO]);

            // VIP 3 is not reached: its claim button is off.
            m.Do("click Claim");
            m.Do("wait 1");
            Assert.Equal(2, c.AwardsTaken.Count);

            m.Do("click Recharge");
            m.Until("This service is not open.");
            Assert.DoesNotContain("[window] PVP_Vip", m.Screen);
            Assert.DoesNotContain("[window] PCZ_ChongZhi", m.Screen);
        }
    }

    // J39: with a data copy that opens pay and the charge window (at VIP 0: VIP 1's points), the charges are listed and
    // the store answers "not paid"; no yuanbao arrive.
    [Fact]
    public void RechargeStaysUnpaid()
    {
        using (InWorld m = Mobile("pay1", "Payne", pay: true))
        {
            m.Do("click " + Head + "b_vip");
            m.Until("[window] PVP_Vip");
            m.Do("wait 0.5");
            // At VIP 0: the points of VIP 1.
            m.Until(Label(Vip + "lv2/pb2/l1", "0/60"));
            m.Shows("\"60 more VIP points reach VIP 1\"");
            m.Do("click Recharge");
            m.Until("\"300 blue diamonds\"");
            m.Shows("\"60 blue diamonds\"");
            m.Do("wait 0.5");
            m.Do("click Buy");
            m.Until("not paid");
            m.Do("click OK");
            m.Do("wait 1");
            Assert.Equal(0, m.Character.Money[(int)T3MoneyType.UNBOUND_YUANBAO]);
            m.Shows(Label(Money + "rl1", 0));
            m.Do("click PCZ_ChongZhi/Anchor/Window/lv1/b_quit");
            m.Do("wait 1");
            Assert.DoesNotContain("[window] PCZ_ChongZhi", m.Screen);
        }
    }

    // S.F2, J42, S.F5: the menu's award hub, its gifts tab: two gifts listed with their rewards, one taken into the riches.
    [Fact]
    public void AwardHubGiftTaken()
    {
        Character c = w.Character;
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it6/b1");
        w.Until("[window] PAw_Award");
        w.Do("click " + Award + "lv1/t_compensate");
        w.Until("\"Maintenance compensation\"");
        w.Shows("\"Server opening gift\"");
        w.Shows(Label(Award + "compensate/lv1/sv/ExUIGrid/ExUIDragPanelContents/present/item(Clone)/item/o_ic_1/l1", 800));
        w.Do("wait 0.5");
        w.Do("click Take");
        w.Until(Label(Money + "rl2", money + 800));
        w.Do("wait 1");
        Assert.DoesNotContain("\"Server opening gift\"", w.Screen);
        w.Shows("\"Maintenance compensation\"");
        Assert.Contains(100000001u, c.AwardsTaken);
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);
    }

    /// <summary>Opens the hub's grow-up tab and clicks its first Claim.</summary>
    void ClaimGrowUp()
    {
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it6/b1");
        w.Until("[window] PAw_Award");
        w.Do("click " + Award + "lv1/t_growup");
        w.Until("\"Claim\"");
        w.Do("wait 0.5");
        w.Do("click Claim");
    }

    // S.F6, S.F9: the hub's grow-up tab: the two missions of level 1 committed (each shows the goal-completed banner,
    // which closes itself), the level 10 one not reached; after ug 10 (and its forced tutorial) it is claimed without a
    // new login; ug 1 sets the level back.
    [Fact]
    public void GrowUpMissionsCommitted()
    {
        Character c = w.Character;
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        ClaimGrowUp();
        w.Until(Label(Money + "rl2", money + 300));
        w.Until("[window] PTC_TargetComplete");
        w.Do("wait 2");
        Assert.DoesNotContain("[window] PTC_TargetComplete", w.Screen);
        w.Do("click Claim");
        w.Do("wait 1");
        Assert.Contains(8202u, c.AwardsTaken);
        w.Do("click Claim");
        w.Do("wait 1");
        Assert.DoesNotContain(8203u, c.AwardsTaken);
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);

        GuildTests.Gm(w, "ug 10");
        w.Until("[window] PGu_Guide");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click PC2_Chat/Anchor/Window/b2");
        ClaimGrowUp();
        w.Until(Label(Money + "rl2", money + 300 + 3000));
        Assert.Contains(8203u, c.AwardsTaken);
        w.Do("click " + Award + "lv1/b_quit");
        GuildTests.Gm(w, "ug 1");
        w.Until(Label(Head + "l1", 1));
    }

    // S.F10: the help hub's assistant: its topics, a "go" link whose level is not reached, then one that opens the
    // award hub.
    [Fact]
    public void AssistantGoLinks()
    {
        const string Assist = "PAs_Assistant/Anchor/Window/";
        w.Do("click MainWindow/PMe_menu/Anchor1/Window/it9/b1");
        w.Until("[window] PH2_HelpPanel");
        w.Do("wait 0.5");
        w.Do("click Assistant");
        w.Until("\"Gifts\"");
        w.Do("wait 0.5");
        w.Do("click VIP");
        w.Until(Label(Assist + "l2", "Each VIP level reached has its reward."));
        w.Shows("\"VIP rewards\"");
        w.Do("wait 0.5");
        w.Do("click Go");
        w.Until("Your level is too low for this.");
        Assert.DoesNotContain("[window] PVP_Vip", w.Screen);
        w.Do("wait 0.5");
        w.Do("click PPR_Prompt/Anchor/Window/b1");
        w.Do("click Gifts");
        w.Until("\"Award hub\"");
        w.Shows("\"Money\"");
        w.Do("wait 0.5");
        w.Do("click Go");
        w.Until("[window] PAw_Award");
        w.Do("wait 0.5");
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("click " + Assist + "b1");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);
        Assert.DoesNotContain("[window] PAs_Assistant", w.Screen);
    }

    // S.F2, S.F7: each tab of the award hub shows its own pane only: the recharge milestones with their goals (nothing was
    // ever recharged, payment stays unpaid, so their claim is off), the offline gift page with the friend points earned
    // offline, then the login rows.
    [Fact]
    public void AwardHubTabsShowTheirOwnPanes()
    {
        const string Recharge = Award + "recharge/lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)";
        Character c = w.Character;
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it6/b1");
        w.Until("[window] PAw_Award");
        w.Do("wait 0.5");
        w.Do("click " + Award + "lv1/t_recharge");
        w.Until(Label(Recharge + "/rl1", "Recharge 60 blue diamonds"));
        w.Shows(Label(Recharge + "/rl1", "Recharge 300 blue diamonds"));
        w.Do("wait 0.5");
        w.Do("click " + Recharge + "/item/b_ok");
        w.Do("wait 1");
        Assert.DoesNotContain(8301u, c.AwardsTaken);
        Assert.DoesNotContain(8302u, c.AwardsTaken);

        w.Do("click " + Award + "lv1/t_offine");
        w.Until(Label(Award + "offlineaward/l2", c.Riches["USER:POINTS2:POINTVALUE"]));
        Assert.DoesNotContain(Recharge, w.Screen);
        w.Do("click " + Award + "lv1/t_daily");
        w.Until(Label(Award + "dailyaward/lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)/rl1", "Enter the world on 2 days"));
        Assert.DoesNotContain(Award + "offlineaward/l2", w.Screen);
        Assert.DoesNotContain(Recharge, w.Screen);
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);
    }

    // J43: a monster kills the player; "Respawn here" costs the window's 10 silver and no yuanbao.
    [Fact]
    public void PaidRespawnTakesSilverOnly()
    {
        Character c = w.Character;
        float x, y, z;
        GameService.ToClient(c.X, c.Y, c.Z, c.MapId, out x, out y, out z);
        int sx, sy, sz;
        GameService.ToServer(x, 0f, z - 2f, c.MapId, out sx, out sy, out sz);
        var props = new System.Collections.Generic.Dictionary<byte, long> { { ZenraLix.PropertyTypes.PROPERTY_MODE, (long)MBEHAV.EMode.NORMAL } };
        WorldEntity boar = GameService.Spawn(c.MapId, 2003, sx, sy, sz, props, WorldEntityKind.Monster);
        GameService.SetMonsterLevel(boar, 40);
        string at = x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ",0.0,"
            + (z - 2f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
        w.Until("monster \"Wild Boar\" at " + at);
        string slot = System.Text.RegularExpressions.Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at "
            + System.Text.RegularExpressions.Regex.Escape(at)).Groups[1].Value;
        c.Money[(int)T3MoneyType.UNBOUND_MONEY] += 20;
        long silver = c.Money[(int)T3MoneyType.UNBOUND_MONEY], yuanbao = c.Money[(int)T3MoneyType.UNBOUND_YUANBAO];
        for (int i = 0; i < 4 && !c.Dead; i++)
        {
            w.Do("touch " + slot);
            w.Do("wait 1.2");
        }
        GameService.Despawn(boar);
        Assert.True(c.Dead);
        w.Until("[window] PRI_Resurrection");
        w.Do("wait 0.5");
        w.Do("click Respawn here");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
        Assert.False(c.Dead, w.Player.Report());
        Assert.Equal(silver - 10, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        Assert.Equal(yuanbao, c.Money[(int)T3MoneyType.UNBOUND_YUANBAO]);
        Assert.DoesNotContain("[window] PRI_Resurrection", w.Screen);
        c.Money[(int)T3MoneyType.UNBOUND_MONEY] -= 10;
    }

    const string Activity = "PAT_Activity/Anchor/Window/";
    const string DailyRow = Activity + "activity/sv/ExUIGrid/ExUIDragPanelContents/daily/item(Clone)";

    // S.F1: the menu's activity button opens the activity hub on its daily tasks; the one done today (entered the world)
    // is claimed, the energy one (no purchase today) stays off; the team PvE tab shows its page.
    [Fact]
    public void ActivityHubDailyTaskClaimed()
    {
        Character c = w.Character;
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        long honour = c.Riches["USER:PVP_HONOR"];
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it5/b1");
        w.Until(Label(DailyRow + "/l1", "Daily greeting"));
        w.Until(Label(DailyRow + "/rl1", "Buy energy once today"));
        w.Do("wait 0.5");
        w.Do("click " + DailyRow + "/b_ok");
        w.Until(Label(Money + "rl2", money + 150));
        w.Until(Label(DailyRow + "/s1", "Done"));
        Assert.Equal(honour + 5, c.Riches["USER:PVP_HONOR"]);
        Assert.True(c.DailyTaken.ContainsKey(8401));

        // The energy task is not reached: its claim is off and nothing is paid.
        w.Do("click " + DailyRow + "#1/b_ok");
        w.Do("wait 1");
        Assert.False(c.DailyTaken.ContainsKey(8402));
        Assert.Equal(money + 150, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);

        w.Do("click " + Activity + "lv1/t_pve");
        w.Do("wait 0.5");
        Assert.DoesNotContain(DailyRow, w.Screen);
        w.Do("click " + Activity + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAT_Activity", w.Screen);
    }

    // S.F3: the award hub's login tab: the first day's reward claimed, the second day's not reached.
    [Fact]
    public void LoginMissionClaimed()
    {
        const string Row = Award + "dailyaward/lv1/sv/ExUIGrid/ExUIDragPanelContents/mission/item(Clone)";
        Character c = w.Character;
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it6/b1");
        w.Until("[window] PAw_Award");
        w.Do("click " + Award + "lv1/t_daily");
        w.Until(Label(Row + "/item/o_ic_1/l1", 400));
        w.Shows(Label(Row + "/item/o_ic_1/l1", 200));
        w.Do("wait 0.5");
        w.Do("click " + Row + "/item/b_ok");
        w.Until(Label(Money + "rl2", money + 200));
        Assert.Contains(8601u, c.AwardsTaken);
        w.Do("wait 0.5");
        Assert.DoesNotContain(Label(Row + "/item/o_ic_1/l1", 200), w.Screen);

        // Day two is not reached (one day of entering): its claim is off.
        w.Do("click Claim");
        w.Do("wait 1");
        Assert.DoesNotContain(8602u, c.AwardsTaken);
        Assert.Equal(money + 200, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);
    }

    // S.F4: the award hub's achievements: the level 1 one claimed (honour), the level 10 one unfinished.
    [Fact]
    public void AchievementClaimed()
    {
        const string Row = Award + "target/lv1/sv/ExUIGrid/ExUIDragPanelContents/goal/item(Clone)";
        Character c = w.Character;
        long honour = c.Riches["USER:PVP_HONOR"];
        long money = c.Money[(int)T3MoneyType.UNBOUND_MONEY];
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it6/b1");
        w.Until("[window] PAw_Award");
        w.Do("click " + Award + "lv1/t_target");
        w.Until(Label(Row + "/l1", "First steps"));
        w.Until(Label(Row + "/rl1", "Reach level 10"));
        w.Do("wait 0.5");
        w.Do("click " + Row + "/item/b_ok");
        w.Until(Label(Row + "/s1", "Done"));
        Assert.Equal(honour + 10, c.Riches["USER:PVP_HONOR"]);
        Assert.Contains(8501u, c.AwardsTaken);

        // The unfinished achievement: its claim is off and nothing is paid.
        w.Do("click " + Row + "#1/item/b_ok");
        w.Do("wait 1");
        Assert.DoesNotContain(8502u, c.AwardsTaken);
        Assert.Equal(money, c.Money[(int)T3MoneyType.UNBOUND_MONEY]);
        w.Do("click " + Award + "lv1/b_quit");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAw_Award", w.Screen);
    }
}
