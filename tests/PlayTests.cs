using System;
using System.Text.RegularExpressions;
using LitJson;
using Xunit;

namespace SmallPusher.Tests
{
    public class PlayTests
    {
        const string Normal = "Canvas/Normal";
        const string PanelGame = "Canvas/Normal/PanelGame(Clone)";
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        static Game Returning(int level, bool signed = true)
        {
            return new Game()
                .With("PlayerPrefs.json", "{\"CurLevel\":" + level + "}")
                .With("HB_JsonData.json", "{\"isNewUser\":false,\"signDate\":" + (signed ? Today : "0") + ",\"dayLoadDate\":" + Today + "}");
        }

        static int Saved(Game game, string file, string key, int index = -1)
        {
            JsonData data = JsonMapper.ToObject(game.Read(file))[key];
            return index < 0 ? (int)data : (int)data[index];
        }

        // The producer's button shows its count as the texture ButtonNum/<colour>-N.
        static string Count(string tree)
        {
            return Regex.Match(tree, @"\[texture \w+-(\d)\]").Groups[1].Value;
        }

        [Fact]
        public void FirstStartShowsTheNewPlayerPanelOnMap1WithMusic()
        {
            string tree = Game.After(new Game().Run("tree"), "tree");
            Assert.Contains("PanelNewUser(Clone)", tree);
            Assert.DoesNotContain("PanelGame(Clone)", tree);
            Assert.Contains("Map1(Clone)", tree);
            Assert.Contains("auBG [playing bg0 loop]", tree);
        }

        [Fact]
        public void ReturningPlayerGetsTheGameAndSignPanelsAndTheHandOnLevel0()
        {
            string output = Returning(0, false).Run("wait 0.5", "tree Canvas/Normal");
            string tree = Game.After(output, "tree Canvas/Normal");
            Assert.Contains("PanelGame(Clone)", tree);
            Assert.Contains("PanelSign(Clone)", tree);
            Assert.Contains("\n    Hand\n", tree);
            Assert.DoesNotContain("PanelNewUser(Clone)", tree);

            Game rich = new Game().With("HB_JsonData.json", "{\"isNewUser\":true,\"currentMoneyIndex\":11,\"signDate\":" + Today + ",\"dayLoadDate\":" + Today + "}");
            tree = Game.After(rich.Run("tree Canvas/Normal"), "tree Canvas/Normal");
            Assert.Contains("PanelGame(Clone)", tree);
            Assert.DoesNotContain("PanelNewUser(Clone)", tree);
            Assert.DoesNotContain("PanelSign(Clone)", tree);
        }

        [Fact]
        public void Map1IsWonByOneTapAndTheWinPanelLeadsToMap2()
        {
            Game game = Returning(0);
            string output = game.Run(
                "wait 0.5",
                "tap Map1(Clone)/SinglePush1/ClickPoint",
                "tree " + PanelGame + "/Hand",
                "wait 1.2",
                "tree",
                "wait 2.9",
                "tree Canvas/Normal",
                "wait 0.2",
                "click Canvas/Normal/PanelWin(Clone)/btnNext",
                "tree",
                "wait 2.1",
                "tree Map2(Clone)");
            Assert.Contains("nothing shown", Game.After(output, "tree " + PanelGame + "/Hand"));
            string won = Game.After(output, "wait 1.2") + Game.After(output, "tree");
            Assert.Contains("[log] 胜利", won);
            Assert.Contains("CubeBox1 pos=(0.00, -0.60, 1.00)", won);
            Assert.Contains("caidai_Win(Clone)", won);
            Assert.Contains("[playing 4]", won);
            Assert.DoesNotContain("PanelWin(Clone)", Game.After(output, "tree Canvas/Normal"));

            string next = Game.After(output, "tree", 2);
            Assert.Contains("PanelRedEnvelope(Clone)", next);
            Assert.DoesNotContain("PanelWin(Clone)", next);
            Assert.Contains("Map2(Clone)", next);
            Assert.DoesNotContain("Map1(Clone)", next);
            Assert.Contains("Text \"2\"", next);
            // the panel's own 2 s timer finds it gone and does not move on again
            Assert.Contains("Production1", Game.After(output, "tree Map2(Clone)"));
            Assert.Equal(1, Saved(game, "PlayerPrefs.json", "CurLevel"));
            Assert.Equal(1, Saved(game, "HB_JsonData.json", "taskSld", 2));
        }

        [Fact]
        public void Map2IsWonWithTheProducerAndBeltAndMovesOnAfterTwoSeconds()
        {
            Game game = Returning(1);
            string output = game.Run(
                "tree Map2(Clone)",
                "tap Map2(Clone)/Production1/OnClick",
                "wait 0.8",
                "tap Map2(Clone)/SinglePush1/ClickPoint",
                "tap Map2(Clone)/Production1/OnClick",
                "tree Map2(Clone)",
                "wait 1",
                "tree Map2(Clone)",
                "tap Map2(Clone)/SinglePush1/ClickPoint",
                "wait 0.5",
                "tap Map2(Clone)/Production1/OnClick",
                "wait 2",
                "tap Map2(Clone)/SinglePush1/ClickPoint",
                "wait 4.3",
                "tree",
                "wait 2",
                "tree");
            Assert.Equal("2", Count(Game.After(output, "tree Map2(Clone)")));
            string riding = Game.After(output, "tree Map2(Clone)", 2);
            Assert.Matches(@"CubeBox\(Clone\) pos=\(0\.00, 0\.00, -0\.\d\d\)", riding);
            Assert.Equal("1", Count(riding));
            Assert.Contains("SinglePush1 pos=(-1.00, 0.00, 0.00) [animator off]", riding);
            Assert.Contains("  CubeBox(Clone)\n", Game.After(output, "tree Map2(Clone)", 3));

            string won = Game.After(output, "tree");
            Assert.Contains("[log] 胜利", output);
            Assert.Equal("0", Count(won));
            Assert.Contains("CubeBox(Clone) pos=(1.00, -1.20, 0.00)", won);
            Assert.Contains("CubeBox(Clone) pos=(1.00, -0.60, 0.00)", won);
            Assert.Contains("PanelWin(Clone)", won);

            string next = Game.After(output, "tree", 2);
            Assert.Contains("PanelRedEnvelope(Clone)", next);
            Assert.Contains("Map3(Clone)", next);
            Assert.DoesNotContain("PanelWin(Clone)", next);
            Assert.Equal(2, Saved(game, "PlayerPrefs.json", "CurLevel"));
        }

        [Fact]
        public void TheSavedLevelLoadsMap3WhichIsWonWithTheTurnedDoublePusher()
        {
            string output = Returning(2).Run(
                "wait 0.5",
                "tree",
                "tap Map3(Clone)/SinglePush1/ClickPoint",
                "wait 1.5",
                "tap Map3(Clone)/DoublePush1/ClickPoint",
                "wait 0.3",
                "tree Map3(Clone)",
                "wait 1.2",
                "tap Map3(Clone)/SinglePush1/ClickPoint",
                "wait 4.3",
                "tree");
            string start = Game.After(output, "tree");
            Assert.Contains("Map3(Clone)", start);
            Assert.Contains("Text \"3\"", start);
            Assert.DoesNotContain("      Hand\n", start);

            string pushed = Game.After(output, "tree Map3(Clone)");
            Assert.Contains("DoublePush1 pos=(2.00, 0.00, 0.00) [animator on DoubleHandle]", pushed);
            Assert.Contains("CubeBox2 pos=(0.00, 0.00, -1.00)", pushed);

            string won = Game.After(output, "tree", 2);
            Assert.Contains("CubeBox3 pos=(0.00, -1.80, 0.00)", won);
            Assert.Contains("CubeBox1 pos=(0.00, -1.20, 0.00)", won);
            Assert.Contains("CubeBox2 pos=(0.00, -0.60, 0.00)", won);
            Assert.Contains("PanelWin(Clone)", won);
        }

        [Fact]
        public void LevelsPastTheDesignsLoadPlaceholderMapsAndLevelsAbove199LoopBack()
        {
            Game game = Returning(11);
            string output = game.Run("tap Map12(Clone)/SinglePush1/ClickPoint", "wait 4.5", "click Canvas/Normal/PanelWin(Clone)/btnNext", "wait 2.1", "tree");
            Assert.Contains("[log] 胜利", output);
            Assert.Contains("Map13(Clone)\n  Ground\n  SinglePush1", Game.After(output, "tree"));
            Assert.Contains("Text \"13\"", Game.After(output, "tree"));
            Assert.Equal(12, Saved(game, "PlayerPrefs.json", "CurLevel"));

            Assert.Contains("Map100(Clone)", Game.After(Returning(250).Run("tree"), "tree"));
        }

        [Fact]
        public void Map3IsLostAndRestartsAfterTwoSecondsOrOnTheButton()
        {
            string output = Returning(2).Run(
                "tap Map3(Clone)/DoublePush1/ClickPoint",
                "wait 0.5",
                "tap Map3(Clone)/SinglePush1/ClickPoint",
                "wait 0.5",
                "tree Map3(Clone)",
                "wait 2.6",
                "tree Canvas/Normal",
                "wait 0.2",
                "tree Canvas/Normal",
                "wait 2",
                "tree",
                "tap Map3(Clone)/DoublePush1/ClickPoint",
                "wait 0.5",
                "tap Map3(Clone)/SinglePush1/ClickPoint",
                "wait 3.5",
                "tree Canvas/Normal",
                "click Canvas/Normal/PanelFail(Clone)/btnRestart",
                "tree");
            string lost = Game.After(output, "tree Map3(Clone)");
            Assert.Contains("CubeBox3 pos=(-1.00, 0.00, -1.00)", lost);
            Assert.Contains("[log] 失败", Game.After(output, "wait 0.5", 2));
            Assert.DoesNotContain("PanelFail(Clone)", Game.After(output, "tree Canvas/Normal"));
            Assert.Contains("PanelFail(Clone)", Game.After(output, "tree Canvas/Normal", 2));

            foreach (string restarted in new[] { Game.After(output, "tree"), Game.After(output, "tree", 2) })
            {
                Assert.DoesNotContain("PanelFail(Clone)", restarted);
                Assert.Contains("CubeBox1 pos=(1.00, 0.00, 0.00)", restarted);
                Assert.Contains("CubeBox2 pos=(1.00, 0.00, -1.00)", restarted);
                Assert.Contains("CubeBox3 pos=(0.00, 0.00, -1.00)", restarted);
            }
            Assert.Contains("PanelFail(Clone)", Game.After(output, "tree Canvas/Normal", 3));
        }

        [Fact]
        public void ResetAsksAndRestartsTheLevelOrIsCancelled()
        {
            const string reset = "click " + PanelGame + "/panel/btnReset";
            string output = Returning(1).Run(
                "tap Map2(Clone)/Production1/OnClick",
                "wait 2",
                reset,
                "tree Canvas/Normal/PanelReset(Clone)",
                "click Canvas/Normal/PanelReset(Clone)/window/btnCancel",
                reset,
                "click Canvas/Normal/PanelReset(Clone)/window/btnCancel2",
                "tree",
                reset,
                "click Canvas/Normal/PanelReset(Clone)/window/btnReset",
                "tree");
            Assert.Contains("btnCancel2 [button]", Game.After(output, "tree Canvas/Normal/PanelReset(Clone)"));
            string cancelled = Game.After(output, "tree");
            Assert.DoesNotContain("PanelReset(Clone)", cancelled);
            Assert.Contains("CubeBox(Clone)", cancelled);
            Assert.Equal("1", Count(cancelled));

            string restarted = Game.After(output, "tree", 2);
            Assert.DoesNotContain("PanelReset(Clone)", restarted);
            Assert.DoesNotContain("CubeBox(Clone)", restarted);
            Assert.Equal("2", Count(restarted));
        }

        [Fact]
        public void TheFlyingEnvelopeCrossesAndOpensTheTriplePathForTheFirstThreeTaps()
        {
            Game game = Returning(0).With("PlayerPrefs.json", "{\"ThreeRed\":2}");
            string output = game.Run(
                "wait 2.9",
                "tree hongbao(Clone)",
                "wait 0.3",
                "tree hongbao(Clone)",
                "wait 8",
                "tree hongbao(Clone)",
                "wait 10",
                "tree hongbao(Clone)",
                "tap hongbao(Clone)",
                "tree Canvas/Normal/PanelRedEnvelope(Clone)",
                "click Canvas/Normal/PanelRedEnvelope(Clone)/obtainUI/closeBtn",
                "click " + PanelGame + "/panel/btnReset",
                "click Canvas/Normal/PanelReset(Clone)/window/btnReset",
                "wait 3.5",
                "tap hongbao(Clone)",
                "tree Canvas/Normal/PanelRedEnvelope(Clone)");
            Assert.Contains("pos=(-5.00, 12.00, -2.00)", Game.After(output, "tree hongbao(Clone)"));
            Assert.Matches(@"pos=\(-4\.\d\d, 12\.00", Game.After(output, "tree hongbao(Clone)", 2));
            Assert.Contains("pos=(5.00, 12.00, -2.00)", Game.After(output, "tree hongbao(Clone)", 3));
            Assert.Matches(@"pos=\(-4\.\d\d, 12\.00", Game.After(output, "tree hongbao(Clone)", 4));

            string triple = Game.After(output, "tree Canvas/Normal/PanelRedEnvelope(Clone)");
            Assert.Contains("openBtn [button]", triple);
            Assert.DoesNotContain("adImg", triple);
            Assert.Contains("closeBtn [button]", Game.After(output, "tree Canvas/Normal/PanelRedEnvelope(Clone)", 2));
            Assert.Equal(3, Saved(game, "PlayerPrefs.json", "ThreeRed"));
        }
    }
}
