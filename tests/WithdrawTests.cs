/*
 * Checks withdrawal, grid adding and bonus deletion against a game server started as a child
 * dotnet process. Games are configured through Settings keys for the server address, the sign-in
 * result and the ad result. Outcomes are read from toasts, the printed tree, the saved
 * HB_JsonData.json and the total the server reports for a user. GameServerProcess owns the child,
 * so tests hold it in using blocks, which end the process when the test finishes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using LitJson;
using proSmallPusher;
using UnityEngine;
using WeChatNetwork;
using Xunit;

namespace SmallPusher.Tests
{
    /// <summary>
    /// The server stand-in as its own process on a free loopback port.
    /// </summary>
    public sealed class GameServerProcess : IDisposable
    {
        public readonly string Address;
        readonly Process m_process;

        /// <summary>
        /// Port 0 means a free loopback port is chosen. A given sign key reaches the child through
        /// GAMESERVER_SIGN_KEY, so requests from a game using another key are refused.
        /// </summary>
        public GameServerProcess(string signKey = null, int port = 0)
        {
            port = port == 0 ? FreePort() : port;
            Address = "http://127.0.0.1:" + port;
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " " + port);
            start.RedirectStandardOutput = true;
            if (signKey != null)
            {
                start.Environment["GAMESERVER_SIGN_KEY"] = signKey;
            }
            m_process = Process.Start(start);
            string line;
            // Reads output until the listening line appears. If output ends first, line is null
            // and the assertion fails the constructor, so no request is sent before the server is
            // up.
            while ((line = m_process.StandardOutput.ReadLine()) != null && !line.StartsWith("GameServer listening"))
            {
            }
            Assert.NotNull(line);
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose a free port. It is read back and released, so
            // the caller can bind it or use it as an address where nothing listens.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public int Total(string userId)
        {
            using (HttpClient client = new HttpClient())
            {
                // Calls the login endpoint for the user and returns data.total_amount; .Result
                // blocks until the reply arrives.
                JsonData reply = JsonMapper.ToObject(client.GetStringAsync(Address + "/login/get_wx_login_user_msg?user_id=" + userId).Result);
                return (int)reply["data"]["total_amount"];
            }
        }

        public void Dispose()
        {
            // Ends the child process so its port is released.
            m_process.Kill();
            m_process.Dispose();
        }
    }

    [Collection("game in process")]
    public class WithdrawTests
    {
        readonly InProcessGame m_game;

        /// <summary>
        /// Only the fixture's ServerPort is used, in the bonus test.
        /// </summary>
        public WithdrawTests(InProcessGame game)
        {
            m_game = game;
        }

        const string Open = "click Canvas/Normal/PanelGame(Clone)/panel/bg/withdrawBtn";
        const string Panel = "Canvas/Normal/PanelWithdraw(Clone)/Bg/";
        const string Items = Panel + "ScrollView/Viewport/Content";
        const string Item0 = Items + "/Item0/btn";
        const string Grid = Panel + "bg";
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        static Game Unlocked(string server)
        {
            Game game = new Game()
                .With("PlayerPrefs.json", "{\"CurLevel\":10}")
                .With("HB_JsonData.json", "{\"currentMoneyIndex\":1,\"TotleRedMoney\":12.5,\"isNewUser\":false,\"dayLoadDate\":" + Today + ",\"signDate\":" + Today + "}");
            game.Settings["SMALLPUSHER_SERVER"] = server;
            return game;
        }

        static HB_JsonData Saved(Game game)
        {
            return JsonMapper.ToObject<HB_JsonData>(game.Read("HB_JsonData.json"));
        }

        [Fact]
        public void UnlockedItemIsWithdrawnThroughSignInAndTheServer()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Game game = Unlocked(server.Address);
                string output = game.Run(Open, "tree " + Items, "click " + Item0 + "/btnGet", "wait 1", "tree " + Item0);

                string items = Game.After(output, "tree " + Items);
                // Item0 needs level 10, so it is unlocked with a get button. Item1's label counts
                // levels (10/20), while its slider shows the 12.5 balance: 0.125 printed as 0.13.
                // Item2 onward are masked.
                Assert.Contains("  Item0\n    taskTxt \"已解锁\"\n    Slider\n      Fill\n      text \"100%\"\n    btn\n      btnGet [button]\n", items);
                Assert.Contains("  Item1\n    taskTxt \"达到20关(10/20)\"\n    Slider\n      Fill [fill 0.13]\n      text \"12.50%\"\n    btn\n  Item2\n    mask\n    taskTxt \"达到35关(10/35)\"\n", items);
                Assert.Contains("taskTxt \"达到90关(10/90)\"", items);
                Assert.Contains("[toast] 提现成功", output);
                // Success swaps the button for the obtained image, saves isFirst3Withdraw, counts
                // one withdraw task and raises the server total for user 10001 to 30.
                Assert.Equal("btn\n  obtainedImg\n", Game.After(output, "tree " + Item0));
                HB_JsonData data = Saved(game);
                Assert.True(data.isFirst3Withdraw);
                Assert.Equal(1, data.tasks[DailyTaskType.Withdraw.ToInt()]);
                Assert.Equal(30, server.Total("10001"));
            }
        }

        [Fact]
        public void FailedSignInRefusalOrNoServerLeaveTheButtonUsable()
        {
            using (GameServerProcess server = new GameServerProcess())
            using (GameServerProcess otherKey = new GameServerProcess("another key"))
            {
                Game noSignIn = Unlocked(server.Address);
                noSignIn.Settings["SMALLPUSHER_LOGIN"] = "fail";
                Game refused = Unlocked(otherKey.Address);
                Game unreachable = Unlocked("http://127.0.0.1:" + GameServerProcess.FreePort());
                // Each failure expects its own toast: sign-in forced to fail, a server with a
                // different sign key refusing, and a port with no server returning no login data.
                foreach (Tuple<Game, string> run in new[] { Tuple.Create(noSignIn, "登录微信失败"), Tuple.Create(refused, "提现失败"), Tuple.Create(unreachable, "登录返回无数据") })
                {
                    string output = run.Item1.Run(Open, "click " + Item0 + "/btnGet", "wait 1", "tree " + Item0);
                    Assert.Contains("[toast] " + run.Item2 + "\n", output);
                    Assert.Equal("btn\n  btnGet [button]\n", Game.After(output, "tree " + Item0));
                    Assert.False(Saved(run.Item1).isFirst3Withdraw);
                }
                // The refused request must not have credited the user on that server.
                Assert.Equal(0, otherKey.Total("10001"));
            }
        }

        [Fact]
        public void GridsAreAddedFreeThenByAdAndTenAddTheItemsCash()
        {
            Game game = new Game().With("HB_JsonData.json", "{\"gridSchedule\":2,\"cashIndex\":3,\"isNewUser\":false,\"dayLoadDate\":" + Today + ",\"signDate\":" + Today + "}");
            string add = "click " + Grid + "/btnAdd";
            game.Settings["SMALLPUSHER_AD"] = "skipped";
            // With ads skipped, three adds raise gridSchedule from 2 without an ad, the fifth
            // shows a skipped ad, and the slider stands at 0.50, 5 of 10.
            string skipped = game.Run(Open, add, add, add, add, add, "tree " + Grid);
            game.Settings.Remove("SMALLPUSHER_AD");
            // With ads rewarded, the grid reaches ten: the slider resets to 0.00 and ¥5.00 of cash
            // is shown. A sixth add is refused because the day's chances are used up, and
            // withdrawing is refused for lack of cash.
            string output = game.Run(Open, add, add, add, add, add, "tree " + Grid, add, "click " + Grid + "/btnWithdraw");

            Assert.DoesNotContain("[ad]", Game.After(skipped, add, 3));
            Assert.Contains("[ad] reward_video shown, skipped", Game.After(skipped, add, 5));
            Assert.Contains("btnAdd [button]\n    adImg\n", Game.After(skipped, "tree " + Grid));
            Assert.Contains("sld [fill 0.50]", Game.After(skipped, "tree " + Grid));
            Assert.Contains("[ad] reward_video shown, rewarded", Game.After(output, add, 5));
            string full = Game.After(output, "tree " + Grid);
            Assert.Contains("imgbg\n    Text \"¥5.00\"\n  hbImg\n    Text \"3元\"\n  img\n    sld [fill 0.00]\n", full);
            Assert.Contains("[toast] 今日加格子次数已用完", Game.After(output, add, 6));
            Assert.Contains("[toast] 现金余额不足!", output);
            HB_JsonData data = Saved(game);
            // The saved counters confirm the pass: no free adds or chances left, five rewarded
            // videos counted and 5.0 of cash held.
            Assert.Equal(0, data.freeCountByAddGrid);
            Assert.Equal(0, data.AddGridChance);
            Assert.Equal(5.0, data.cashCountByAddGrid);
            Assert.Equal(5, data.vedioCountAfter50);
        }

        [Fact]
        public void TakeBonusDeleteClearsTheUsersTotal()
        {
            // The singleton in the shared in-process game sends to the fixture's ServerPort, so
            // the server is bound there.
            using (GameServerProcess server = new GameServerProcess(null, m_game.ServerPort))
            {
                WeChatStruct login = null, bonus = null, delete = null;
                // Each call answers through its callback, so a short wait follows each one before
                // the next call or check depends on it.
                WeChatSingleton.Instance.WeChatLogin("2001", r => login = r);
                Device.Wait(0.1f);
                WeChatSingleton.Instance.WeChatTakeBonus(2001, 30, true, r => bonus = r);
                Device.Wait(0.1f);
                // The total is read between take and delete, so both effects are checked: 30 after
                // taking, 0 after deleting.
                int taken = server.Total("2001");
                WeChatSingleton.Instance.WeChatTakeBonusDelete(2001, r => delete = r);
                Device.Wait(0.1f);

                Assert.NotNull(login);
                Assert.Equal(0, login.code);
                Assert.Equal(0, bonus.code);
                Assert.Equal(30, taken);
                Assert.Equal(0, delete.code);
                Assert.Equal(0, server.Total("2001"));
            }
        }
    }
}
