/*
 * Drives settings, main panel, exit prompt, reset key and daily data either through a Game or
 * through Device and UIManager in the shared in-process game. Game.Run executes scripted commands
 * such as click, tree, key and wait, and returns a transcript. Game.After cuts that transcript
 * after the nth echo of a command, counting from one and defaulting to the first. Assertions read
 * the printed tree, where bracketed tags show button, toggle, playback and animator state. Saved
 * state is checked by parsing PlayerPrefs.json and HB_JsonData.json with LitJson.
 */
using System;
using System.IO;
using LitJson;
using proSmallPusher;
using UnityEngine;
using Xunit;

namespace SmallPusher.Tests
{
    [Collection("game in process")]
    public class SettingsTests
    {
        /// <summary>
        /// Instantiated panels carry the (Clone) suffix in their names, so paths must include it.
        /// </summary>
        const string GamePanel = "Canvas/Normal/PanelGame(Clone)/";
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");
        /// <summary>
        /// Marks an existing user with today's load and sign dates; the tests that address
        /// GamePanel start from this data.
        /// </summary>
        static readonly string Player = "{\"isNewUser\":false,\"dayLoadDate\":" + Today + ",\"signDate\":" + Today + "}";

        static JsonData Prefs(Game game)
        {
            // Parses the PlayerPrefs.json left by the last run into keyed JsonData.
            return JsonMapper.ToObject(game.Read("PlayerPrefs.json"));
        }

        [Fact]
        public void SettingsPageTurnsMusicAndEffectsOffAndMusicStaysOffAtTheNextStart()
        {
            Game game = new Game().With("HB_JsonData.json", Player);
            string page = "tree " + GamePanel + "panel/setPage";
            string music = "click " + GamePanel + "panel/setPage/musicBtn";
            string effect = "click " + GamePanel + "panel/setPage/effectBtn";
            string setting = "click " + GamePanel + "panel/btnSetting";
            // Sampling by tree MainMono goes as follows. After settings opens and music goes off,
            // auBG is silent. After music is back on, bg0 loops. After music and effects are
            // turned off and settings is clicked twice, no effect 0 plays. Once effects are on
            // again, the next settings click plays effect 0.
            string output = game.Run(setting, music, page, "tree MainMono", music, "tree MainMono", music,
                effect, "wait 1", setting, setting, "tree MainMono", effect, setting, "tree MainMono");

            Assert.Equal("setPage\n  musicBtn [button]\n    off\n  effectBtn [button]\n    on\n", Game.After(output, page));
            Assert.StartsWith("MainMono\n  auBG\n", Game.After(output, "tree MainMono", 1));
            Assert.StartsWith("MainMono\n  auBG [playing bg0 loop]\n", Game.After(output, "tree MainMono", 2));
            Assert.DoesNotContain("[playing 0", Game.After(output, "tree MainMono", 3));
            Assert.Contains("auFront [playing 0]", Game.After(output, "tree MainMono", 4));
            // Both switches are saved as the strings "true" and "false", hence the string casts.
            Assert.Equal("false", (string)Prefs(game)["BGSoundSwitch"]);
            Assert.Equal("true", (string)Prefs(game)["FMouseSwitch"]);

            // A second Run of the same Game starts from the saved files, so music must still be
            // silent.
            output = game.Run("tree MainMono");
            Assert.StartsWith("MainMono\n  auBG\n", Game.After(output, "tree MainMono"));
        }

        [Fact]
        public void PanelSettingTogglesSaveAndSwitchTheSound()
        {
            // The test shares the in-process game with the rest of the collection, so both
            // switches are set first; the toggles start from these keys.
            PlayerPrefs.SetString("BGSoundSwitch", "true");
            PlayerPrefs.SetString("FMouseSwitch", "true");
            UIManager.Instance.ShowPanel<PanelSetting>();
            string panel = "Canvas/Normal/PanelSetting(Clone)";
            Assert.Equal("PanelSetting(Clone)\n  Toggle1 [toggle on]\n    Head\n  Toggle2 [toggle on]\n    Head\n  Close [button]\n", Device.Tree(panel));

            // Toggle2 is music. Each click flips BGSoundSwitch, stops or starts bg0 at once, and
            // changes the shown toggle state.
            Device.Execute("click " + panel + "/Toggle2");
            Assert.Equal("false", PlayerPrefs.GetString("BGSoundSwitch"));
            Assert.StartsWith("MainMono\n  auBG\n", Device.Tree("MainMono"));
            Assert.Contains("Toggle2 [toggle off]", Device.Tree(panel));
            Device.Execute("click " + panel + "/Toggle2");
            Assert.Equal("true", PlayerPrefs.GetString("BGSoundSwitch"));
            Assert.StartsWith("MainMono\n  auBG [playing bg0 loop]\n", Device.Tree("MainMono"));

            // Toggle1 is effects. With them off, clicking Close must play no effect 0. After
            // reopening and turning them on, the Close click does.
            Device.Execute("click " + panel + "/Toggle1");
            Assert.Equal("false", PlayerPrefs.GetString("FMouseSwitch"));
            Device.Wait(1);
            Device.Execute("click " + panel + "/Close");
            Assert.DoesNotContain("[playing 0", Device.Tree("MainMono"));
            Assert.DoesNotContain("PanelSetting", Device.Tree("Canvas/Normal"));
            // Close removed the panel, so it is shown again to reach Toggle1.
            UIManager.Instance.ShowPanel<PanelSetting>();
            Device.Execute("click " + panel + "/Toggle1");
            Assert.Equal("true", PlayerPrefs.GetString("FMouseSwitch"));
            Device.Execute("click " + panel + "/Close");
            Assert.Contains("[playing 0]", Device.Tree("MainMono"));
        }

        [Fact]
        public void PanelMainShowsTheBalanceAndItsButtonsOpenThePanels()
        {
            PlayerPrefs.SetString("BGSoundSwitch", "true");
            PlayerPrefs.SetString("FMouseSwitch", "true");
            UIManager.Instance.ShowPanel<PanelMain>();
            string main = "Canvas/Normal/PanelMain(Clone)/";
            // The expected text is built from the live data singleton, formatted with two decimals
            // and a percent sign, so the test holds for any stored amount.
            Assert.Contains("txtMoney \"" + Singleton<HB_DataManager>.Instance.data.TotleRedMoney.ToString("0.00") + "%\"", Device.Tree(main + "panel/bg"));

            // Each button opens its panel without closing the others, so all four are checked
            // together. They are then hidden so they do not remain for later tests.
            Device.Execute("click " + main + "panel/bg/withdrawBtn");
            Device.Execute("click " + main + "btns/SignBtn");
            Device.Execute("click " + main + "btns/TaskBtn");
            Device.Execute("click " + main + "btns/BoxBtn");
            string normal = Device.Tree("Canvas/Normal");
            Assert.Contains("\n  PanelWithdraw(Clone)\n", normal);
            Assert.Contains("\n  PanelSign(Clone)\n", normal);
            Assert.Contains("\n  PanelTask(Clone)\n", normal);
            Assert.Contains("\n  PanelRedBox(Clone)\n", normal);
            UIManager.Instance.HidePanel<PanelWithdraw>();
            UIManager.Instance.HidePanel<PanelSign>();
            UIManager.Instance.HidePanel<PanelTask>();
            UIManager.Instance.HidePanel<PanelRedBox>();

            Device.Execute("click " + main + "panel/setBtn");
            Device.Execute("click " + main + "panel/setPage/musicBtn");
            Assert.Equal("setPage\n  musicBtn [button]\n    off\n  effectBtn [button]\n    on\n", Device.Tree(main + "panel/setPage"));
            Assert.StartsWith("MainMono\n  auBG\n", Device.Tree("MainMono"));
            Device.Execute("click " + main + "panel/setPage/musicBtn");
            Assert.StartsWith("MainMono\n  auBG [playing bg0 loop]\n", Device.Tree("MainMono"));
            Device.Execute("click " + main + "panel/setPage/effectBtn");
            Assert.Equal("false", PlayerPrefs.GetString("FMouseSwitch"));
            Device.Execute("click " + main + "panel/setPage/effectBtn");
            Assert.Equal("true", PlayerPrefs.GetString("FMouseSwitch"));

            // The privacy button reports on standard output, so Console.Out is swapped for a
            // StringWriter around the click. It is restored before the assertion, so a failure
            // cannot leave later output captured.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            Device.Execute("click " + main + "privacy/BtnPrivacy");
            Console.SetOut(console);
            Assert.Contains("[privacy policy]", printed.ToString());
            UIManager.Instance.HidePanel<PanelMain>();
            Device.Wait(0.2f);
        }

        [Fact]
        public void PrivacyButtonOpensThePolicyAndTheBackKeyQuitsOnlyWhenConfirmed()
        {
            Game game = new Game().With("HB_JsonData.json", Player);
            // By default the exit prompt confirms, so Escape quits and the run ends before the
            // trailing tree command is echoed.
            string output = game.Run("click " + GamePanel + "btns/privacy/BtnPrivacy", "key Escape", "tree Canvas");
            Assert.Contains("[privacy policy]", Game.After(output, "click " + GamePanel + "btns/privacy/BtnPrivacy"));
            Assert.Contains("[exit prompt] confirmed\n[quit]", Game.After(output, "key Escape"));
            Assert.DoesNotContain("> tree Canvas", output);

            // With SMALLPUSHER_EXIT set to cancel, the prompt is declined, the game keeps running
            // and the game panel stays in the tree.
            game.Settings["SMALLPUSHER_EXIT"] = "cancel";
            output = game.Run("key Escape", "tree Canvas");
            Assert.Contains("[exit prompt] cancelled", output);
            Assert.DoesNotContain("[quit]", output);
            Assert.Contains("PanelGame(Clone)", Game.After(output, "tree Canvas"));
        }

        [Fact]
        public void KeyQResetsTheProgressKeys()
        {
            // Key Q must reset every listed progress key: the two parameters go back to 10, all
            // the others to 0.
            Game game = new Game().With("HB_JsonData.json", Player)
                .With("PlayerPrefs.json", "{\"CurLevel\":2,\"MyParameter1\":3,\"MyParameter2\":4,\"MyMoney\":50,\"MyBest\":7,\"ThreeRed\":1,\"RailwayTips\":1}");
            game.Run("key Q");
            JsonData prefs = Prefs(game);
            Assert.Equal(0, (int)prefs["CurLevel"]);
            Assert.Equal(10, (int)prefs["MyParameter1"]);
            Assert.Equal(10, (int)prefs["MyParameter2"]);
            Assert.Equal(0, (int)prefs["MyMoney"]);
            Assert.Equal(0, (int)prefs["MyBest"]);
            Assert.Equal(0, (int)prefs["ThreeRed"]);
            Assert.Equal(0, (int)prefs["RailwayTips"]);
        }

        [Fact]
        public void EnvelopeDataIsSavedAndShownAtTheNextStart()
        {
            Game game = new Game();
            // With no saved data the game starts as a new user with the new-user panel open;
            // opening its envelope saves a total of 20.
            game.Run("click Canvas/Normal/PanelNewUser(Clone)/obtainUI/btnOpen");
            HB_JsonData data = JsonMapper.ToObject<HB_JsonData>(game.Read("HB_JsonData.json"));
            Assert.Equal(20, data.TotleRedMoney);

            // A later run of the same Game loads that total and shows it as 20.00%.
            string output = game.Run("tree " + GamePanel + "panel/bg");
            Assert.Contains("txtMoney \"20.00%\"", Game.After(output, "tree " + GamePanel + "panel/bg"));
        }

        [Fact]
        public void ANewDayCountsALoginDayAndRestoresTheDailyAllowances()
        {
            // This shared tail holds three counted login days and used-up daily allowances; the
            // two games differ only in dayLoadDate.
            string used = ",\"isNewUser\":false,\"signDate\":" + Today + ",\"firstLoadDate\":20240101,\"loadDayCount\":3,\"dayBoxCount\":0,\"AddGridChance\":0,\"vedioCountForAddBox\":4}";
            Game newDay = new Game().With("HB_JsonData.json", "{\"dayLoadDate\":" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + used);
            Game sameDay = new Game().With("HB_JsonData.json", "{\"dayLoadDate\":" + Today + used);
            string box = "tree " + GamePanel + "btns/btnBox";

            // With yesterday's load date, the start counts a new login day (3 to 4) and stores
            // today's date. It refills dayBoxCount and AddGridChance to 5, clears
            // vedioCountForAddBox, and animates the box button with its point image.
            Assert.Equal("btnBox [button] [animator on]\n  pointImg\n", Game.After(newDay.Run(box), box));
            HB_JsonData data = JsonMapper.ToObject<HB_JsonData>(newDay.Read("HB_JsonData.json"));
            Assert.Equal(4, data.loadDayCount);
            Assert.Equal(int.Parse(Today), data.dayLoadDate);
            Assert.Equal(5, data.dayBoxCount);
            Assert.Equal(5, data.AddGridChance);
            Assert.Equal(0, data.vedioCountForAddBox);

            // With today's load date nothing is counted or refilled and the box button stays
            // still; the wait gives any delayed change time to appear first.
            Assert.Equal("btnBox [button] [animator off]\n", Game.After(sameDay.Run(box, "wait 1.5"), box));
            data = JsonMapper.ToObject<HB_JsonData>(sameDay.Read("HB_JsonData.json"));
            Assert.Equal(3, data.loadDayCount);
            Assert.Equal(0, data.dayBoxCount);
            Assert.Equal(0, data.AddGridChance);
            Assert.Equal(4, data.vedioCountForAddBox);
        }
    }
}
