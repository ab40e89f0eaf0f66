/*
 * Drives the game's managers from xUnit tests against one running game shared through the "game in
 * process" collection, so the camera, PlayerPrefs, pools and save folder carry over from test to
 * test. Tests that change shared settings put them back afterwards, the camera in a finally block.
 * Timed behaviour is checked by moving game time forward with Device.Wait and asserting just
 * before and just after each deadline; one second of waiting gives 60 update frames. File and HTTP
 * picture loads finish on background tasks, so Until keeps running frames until their results have
 * landed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PathologicalGames;
using proSmallPusher;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SmallPusher.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, never in parallel, which these
    /// tests need since they all touch the same camera, preferences and files.
    /// </summary>
    [Collection("game in process")]
    public class CallTests
    {
        /// <summary>
        /// The shared running game; Save is the folder path saved pictures and PlayerPrefs.json are
        /// read from, and Main is its MainMono.
        /// </summary>
        readonly InProcessGame game;

        public CallTests(InProcessGame game)
        {
            this.game = game;
        }

        static ToolsManager Tools
        {
            get { return ToolsManager.Instance; }
        }

        /// <summary>
        /// Each test destroys the RawImages it makes once its checks are done.
        /// </summary>
        static RawImage Raw()
        {
            return new GameObject("raw", typeof(RawImage)).GetComponent<RawImage>();
        }

        // Loads run on background tasks: runs frames until they have landed.
        static void Until(Func<bool> done)
        {
            // Up to 500 rounds: each sleeps 10 ms of real time so the background task can
            // progress, then runs one 1/60 s frame so a coroutine waiting on the result can
            // resume; that is at most about 5 s of real time and 500/60 ≈ 8.3 s of game time.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(10);
                Device.Wait(1 / 60f);
            }
            // A load that never lands fails here instead of leaving the asserts below to read
            // nulls.
            Assert.True(done());
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions and Euler angles come back with float rounding, so a distance under 0.01
            // counts as equal; the message shows both vectors.
            Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
        }

        [Fact]
        public void PicturesAreSavedAndShownWithTheirFallbacks()
        {
            Assert.Equal(64, Tools.SavePictrue(40).width);
            Tools.SavePictrue(1);
            Tools.SaveWinPictrue();
            byte[] bytes = File.ReadAllBytes(Path.Combine(game.Save, "House40.jpg"));
            // The file is named .jpg, yet its first four bytes are the PNG signature, so the saved
            // picture is PNG data whatever the extension.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes[0..4]);
            Texture2D decoded = new Texture2D(1, 1);
            Assert.True(decoded.LoadImage(bytes));
            Assert.Equal((64, 64), (decoded.width, decoded.height));

            RawImage bundled = Raw(), saved = Raw(), missing = Raw(), win = Raw();
            Tools.GetPictrue(1, bundled);
            Tools.GetPictrue(40, saved);
            Tools.GetPictrue(41, missing);
            MainManager.Instance.GetWinPictrue(win);
            // bundled is not awaited: GetPictrue(1) must set its texture during the call, while 40
            // and 41 are read from disk in the background.
            Until(() => saved.texture != null && missing.texture != null && win.texture != null);
            Assert.Equal("house1", bundled.texture.name);
            Assert.Equal((64, 64), (saved.texture.width, saved.texture.height));
            // Picture 41 has no saved file, so it gets the fallback texture, checked by name.
            Assert.Equal("6666667", missing.texture.name);
            Assert.Equal((64, 64), (win.texture.width, win.texture.height));
            foreach (RawImage raw in new[] { bundled, saved, missing, win })
            {
                UnityEngine.Object.Destroy(raw.gameObject);
            }
        }

        [Fact]
        public void NetImagesLoadOverHttpAtTheImagesSize()
        {
            // A 5x3 image whose size differs from the 2x2 passed to ReadNetImage2, so the checks
            // show the texture keeps the image's own size.
            byte[] png = new Texture2D(5, 3).EncodeToPNG();
            // Port 0 makes the system pick a free port; the probe is stopped at once to free it
            // for the HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (HttpListener http = new HttpListener())
            {
                http.Prefixes.Add(url);
                http.Start();
                // Answers every request, whatever its path, with the same PNG bytes, so a.png and
                // b.png both receive it.
                Task.Run(() =>
                {
                    while (http.IsListening)
                    {
                        HttpListenerContext ctx = http.GetContext();
                        ctx.Response.OutputStream.Write(png);
                        ctx.Response.Close();
                    }
                });
                RawImage raw = Raw();
                Texture2D got = null;
                Tools.ReadNetImage2(url + "a.png", new Vector2(2, 2), raw);
                // ReadNetImage hands its texture to a callback instead of setting a RawImage; the
                // cast shows it arrives as a Texture2D.
                game.Main.ReadNetImage(url + "b.png", t => got = (Texture2D)t);
                Until(() => raw.texture != null && got != null);
                Assert.Equal((5, 3), (raw.texture.width, raw.texture.height));
                Assert.Equal((5, 3), (got.width, got.height));
                UnityEngine.Object.Destroy(raw.gameObject);
            }
        }

        [Fact]
        public void CameraMovesAsEachCallSaysAndAMandatoryPlaceStopsAMove()
        {
            Transform cam = Camera.main.transform;
            // Kept so the finally block can restore the camera even when an assert fails.
            Vector3 pos = cam.position, rot = cam.eulerAngles;
            float fov = Camera.main.fieldOfView;
            int done = 0;
            try
            {
                Tools.SetCamera(new Vector3(1, 2, 3));
                Near(new Vector3(1, 2, 3), Tools.GetCameraPos());
                Tools.SetMandatoryCameraRota(new Vector3(30, 90, 0));
                Near(new Vector3(30, 90, 0), cam.eulerAngles);

                Tools.SetAnimCamera(new Vector3(0, 10, 0), 1, () => done++);
                // Halfway through the 1 s move the camera is still more than 0.5 away and the
                // callback has not run.
                Device.Wait(0.5f);
                Assert.Equal(0, done);
                Assert.True((cam.position - new Vector3(0, 10, 0)).magnitude > 0.5f);
                Device.Wait(0.6f);
                Near(new Vector3(0, 10, 0), cam.position);
                // By 2.1 s the callback has run exactly once.
                Device.Wait(1);
                Assert.Equal(1, done);

                Tools.SetAnimCamera2(new Vector3(5, 5, 5), 1, new Vector3(45, 0, 0), () => done++);
                // SetAnimCamera2 moves and turns together; after 1.1 s both are reached and the
                // second callback has raised done to 2.
                Device.Wait(1.1f);
                Near(new Vector3(5, 5, 5), cam.position);
                Near(new Vector3(45, 0, 0), cam.eulerAngles);
                Assert.Equal(2, done);

                // Without a duration SetAnimCamera2 arrives within 0.55 s, while SetAnimCamera3 is
                // still short of y 29.5 at 0.55 s and arrives only by 1.05 s.
                Tools.SetAnimCamera2(new Vector3(0, 20, 0));
                Device.Wait(0.55f);
                Near(new Vector3(0, 20, 0), cam.position);
                Tools.SetAnimCamera3(new Vector3(0, 30, 0));
                Device.Wait(0.55f);
                Assert.True(cam.position.y < 29.5f);
                Device.Wait(0.5f);
                Near(new Vector3(0, 30, 0), cam.position);

                Tools.SetAnimCamera(new Vector3(9, 9, 9), 1, () => done++);
                Device.Wait(0.2f);
                // Forcing a place 0.2 s into a 1 s move wins: the camera stays at pos and done
                // stays 2, so the move's callback never runs.
                Tools.SetMandatoryCamera(pos);
                Device.Wait(1);
                Near(pos, Tools.GetCameraPos());
                Assert.Equal(2, done);

                Tools.SetFieldOfView(30, 1);
                // Halfway through the change the field of view is at neither end; after 1.1 s it
                // is exactly 30.
                Device.Wait(0.5f);
                Assert.InRange(Camera.main.fieldOfView, 31f, 59f);
                Device.Wait(0.6f);
                Assert.Equal(30f, Camera.main.fieldOfView);

                // A move started while another runs ends where it was sent.
                Tools.SetAnimCamera(new Vector3(7, 7, 7), 1);
                Device.Wait(0.2f);
                Tools.SetAnimCamera2(new Vector3(0, 40, 0));
                Device.Wait(1);
                Near(new Vector3(0, 40, 0), cam.position);
            }
            finally
            {
                Tools.SetMandatoryCamera(pos);
                Tools.SetMandatoryCameraRota(rot);
                // A duration of 0 sets the field of view at once.
                Tools.SetFieldOfView(fov, 0);
            }
        }

        [Fact]
        public void AudioPlaysStopsAndSwitchesOnMainMonosSources()
        {
            MainMono main = game.Main;
            // The nine one-shot sources; PlayAudio without looping uses one of these, looped
            // sounds go to m_auFrontLoop.
            AudioSource[] fronts = { main.m_auFront, main.m_auFront2, main.m_auFront3, main.m_auFront4, main.m_auFront5,
                main.m_auFront6, main.m_auFront7, main.m_auFront8, main.m_auFront9 };
            Func<AudioSource> playing = () => Array.Find(fronts, s => s.isPlaying);
            // Null means the key was never set; it is then restored as "true".
            string effects = PlayerPrefs.GetString("FMouseSwitch", null);

            Tools.PlayBgAudio(0);
            Assert.True(main.m_auBG.isPlaying && main.m_auBG.loop);
            Assert.Equal("bg0", main.m_auBG.clip.name);
            Tools.PlayAudio(3);
            // Which front source takes clip 3 is not fixed, so it is looked up; it must not loop.
            AudioSource once = Array.Find(fronts, s => s.isPlaying && s.clip == Tools.GetAudio(3));
            Assert.False(once.loop);
            Tools.PlayAudio(2, true);
            Assert.True(main.m_auFrontLoop.isPlaying && main.m_auFrontLoop.loop);
            Assert.Same(Tools.GetAudio(2), main.m_auFrontLoop.clip);

            // Stopping clip 2 stops the loop source only; the one-shot clip 3 keeps playing.
            Tools.StopAudio(2);
            Assert.False(main.m_auFrontLoop.isPlaying);
            Assert.True(once.isPlaying);
            Tools.PlayAudio(2, true);
            // Stops every front source and the loop source but leaves the background music
            // playing.
            Tools.StopAudtioAtAll();
            Assert.Null(playing());
            Assert.False(main.m_auFrontLoop.isPlaying);
            Assert.True(main.m_auBG.isPlaying);

            // SwitchBgAudio(true) restarts and unmutes the music; SwitchAudio mutes or unmutes all
            // front sources and the loop source.
            Tools.SwitchBgAudio(false);
            Assert.False(main.m_auBG.isPlaying);
            Tools.SwitchBgAudio(true);
            Assert.True(main.m_auBG.isPlaying && !main.m_auBG.mute);
            Tools.SwitchAudio(false);
            Assert.True(Array.TrueForAll(fronts, s => s.mute) && main.m_auFrontLoop.mute);
            Tools.SwitchAudio(true);
            Assert.False(main.m_auFront.mute || main.m_auFrontLoop.mute);

            // The effects switch as the settings page saves it.
            PlayerPrefs.SetString("FMouseSwitch", "false");
            // Every source was stopped above, so a null here shows PlayAudio started nothing while
            // the switch reads "false".
            Tools.PlayAudio(3);
            Assert.Null(playing());
            PlayerPrefs.SetString("FMouseSwitch", effects ?? "true");
        }

        [Fact]
        public void EffectsLiveTheirTimeOrUntilHidden()
        {
            // A time of 1 destroys the effect after a second; without a time it stays until
            // hidden; the text effect writes "+5" into its Canvas/Text child.
            GameObject timed = Tools.ShowEffect("yan", new Vector3(1, 2, 3), Vector3.zero, 1);
            GameObject kept = Tools.ShowEffect("caidai_normal", Vector3.zero, Vector3.zero);
            GameObject text = Tools.ShowTextEffect("txt", Vector3.zero, Vector3.zero, 0, null, "+5");
            Assert.Same(game.Main.m_tranEffectGroup, timed.transform.parent);
            Near(new Vector3(1, 2, 3), timed.transform.localPosition);
            Assert.Equal("+5", text.transform.Find("Canvas/Text").GetComponent<Text>().text);

            Device.Wait(1.1f);
            // Unity's == makes a destroyed object compare equal to null even though the reference
            // is still held.
            Assert.True(timed == null);
            Assert.False(kept == null);
            Tools.HideEffect(kept);
            // Hidden effects are gone after a short wait, not during the call.
            Device.Wait(0.1f);
            Assert.True(kept == null);
            Assert.False(text == null);
            Tools.RemoveAtAllEffect();
            Device.Wait(0.1f);
            Assert.True(text == null);
        }

        [Fact]
        public void DelaysFireOnceAfterTheirTimeUnlessRemoved()
        {
            int fired = 0, removed = 0;
            // The handle DelayCall returns is what RemoveDelay takes; the removed 0.2 s delay
            // never raises removed, checked at the end of the next block.
            Tools.DelayCall(0.5f, () => fired++);
            Tools.RemoveDelay(Tools.DelayCall(0.2f, () => removed++));
            // Not fired at 0.4 s, fired once by 0.6 s, and not again by 1.6 s.
            Device.Wait(0.4f);
            Assert.Equal(0, fired);
            Device.Wait(0.2f);
            Assert.Equal(1, fired);
            Device.Wait(1);
            Assert.Equal(1, fired);

            Tools.DelayCall(0.1f, () => removed++);
            Tools.DelayCall(0.3f, () => removed++);
            // Clears both pending delays, so neither fires within 0.5 s.
            Tools.RemoveAllDelay();
            Device.Wait(0.5f);
            Assert.Equal(0, removed);

            // A delay's own callback may clear every delay and set a new one.
            Tools.DelayCall(0.1f, () => { Tools.RemoveAllDelay(); Tools.DelayCall(0.1f, () => fired++); });
            Device.Wait(0.5f);
            // fired goes from 1 to 2: clearing every delay inside a callback does not cancel the
            // delay that callback sets right after.
            Assert.Equal(2, fired);
        }

        [Fact]
        public void IntersectionsAndRotations()
        {
            // The square's diagonals meet at (1,1); XZ ignores y, so inputs at height 5 give y 0
            // in the result.
            Near(new Vector3(1, 1, 0), Tools.GetIntersectionXY(new Vector3(0, 0), new Vector3(2, 2), new Vector3(0, 2), new Vector3(2, 0)));
            Near(new Vector3(1, 1, 0), Tools.GetIntersectionXY(new Vector3(1, 0), new Vector3(1, 2), new Vector3(0, 0), new Vector3(2, 2)));
            Near(new Vector3(1, 0, 1), Tools.GetIntersectionXZ(new Vector3(0, 5, 0), new Vector3(2, 5, 2), new Vector3(0, 5, 2), new Vector3(2, 5, 0)));
            // Parallel lines give Vector3.zero.
            Assert.Equal(Vector3.zero, Tools.GetIntersectionXY(new Vector3(0, 0), new Vector3(2, 2), new Vector3(0, 1), new Vector3(2, 3)));
            // These lines would meet at (1.5,1.5), past the ends of both segments, and still give
            // zero: segments must cross within their ends.
            Assert.Equal(Vector3.zero, Tools.GetIntersectionXY(new Vector3(0, 0), new Vector3(1, 1), new Vector3(3, 0), new Vector3(2, 1)));
            Assert.Equal(Vector3.zero, Tools.GetIntersectionXZ(new Vector3(0, 0, 0), new Vector3(1, 0, 1), new Vector3(3, 0, 0), new Vector3(2, 0, 1)));
            // Turning (1,0) by 90 degrees about the origin gives (0,1); the third axis, 7 here and
            // 3 below, is kept.
            Near(new Vector3(0, 1, 7), Tools.RotaFormCenterXY(90, new Vector3(1, 0, 7)));
            Near(new Vector3(0, 3, 1), Tools.RotaFormCenterXZ(90, new Vector3(1, 3, 0)));
        }

        [Fact]
        public void CoinsAndCountersAreKeptAndAnOverdraftIsRefused()
        {
            GoldHandle gold = DataManager.Instance.GH;
            // Starting values, restored at the end of the test.
            int money = gold.GetGold(), best = gold.GetMyBest(), p1 = gold.GetParameter1(), p2 = gold.GetParameter2();
            int gained = DataManager.Instance.MoneyExp;
            string shown = null;
            int c1 = -1, c2 = -1;
            // Each registered callback records the last value it was given.
            DataManager.Instance.RegisterMoneyChange(s => shown = s);
            DataManager.Instance.RegisterParameter1Change(v => c1 = v);
            DataManager.Instance.RegisterParameter2Change(v => c2 = v);

            gold.SetGold(0);
            Assert.True(gold.IncomeExpensesMoney(1234));
            // From 0, income of 1234 shows as "1.2K"; spending 1235 is refused and leaves 1234;
            // spending 234 leaves 1000, shown as "1000" without a K.
            Assert.Equal("1.2K", shown);
            Assert.False(gold.IncomeExpensesMoney(-1235));
            Assert.Equal(1234, gold.GetGold());
            Assert.True(gold.IncomeExpensesMoney(-234));
            Assert.Equal("1000", shown);
            // MoneyExp counts income only: it grows by 1234 and the 234 spent takes nothing off.
            Assert.Equal(gained + 1234, DataManager.Instance.MoneyExp);
            Assert.Equal("2.5M", gold.CountStringGold(2500000));
            gold.SetMyBest(77);
            Assert.True(gold.IncomeExpensesParameter1(5));
            // Spending one more than the counter holds is refused, so the callbacks keep p1 + 5
            // and p2 + 3.
            Assert.False(gold.IncomeExpensesParameter1(-(p1 + 6)));
            Assert.True(gold.IncomeExpensesParameter2(3));
            Assert.False(gold.IncomeExpensesParameter2(-(p2 + 4)));
            Assert.Equal((p1 + 5, p2 + 3), (c1, c2));

            // The values are already written to PlayerPrefs.json, as JSON numbers, without any
            // separate save call.
            using (JsonDocument save = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.Save, "PlayerPrefs.json"))))
            {
                JsonElement prefs = save.RootElement;
                Assert.Equal(1000, prefs.GetProperty("MyMoney").GetInt32());
                Assert.Equal(77, prefs.GetProperty("MyBest").GetInt32());
                Assert.Equal(p1 + 5, prefs.GetProperty("MyParameter1").GetInt32());
                Assert.Equal(p2 + 3, prefs.GetProperty("MyParameter2").GetInt32());
            }
            gold.SetMyBest(best);
            gold.IncomeExpensesParameter1(-5);
            gold.IncomeExpensesParameter2(-3);
            gold.SetGold(money);
        }

        /// <summary>
        /// One character per slot: the texture name of an active slot, "-" for a hidden one, so
        /// digit textures are expected to be named by their digit.
        /// </summary>
        static string Shown(Transform slots)
        {
            string[] digits = new string[slots.childCount];
            for (int i = 0; i < digits.Length; i++)
            {
                GameObject slot = slots.GetChild(i).gameObject;
                digits[i] = slot.activeSelf ? slot.GetComponent<RawImage>().texture.name : "-";
            }
            return string.Join("", digits);
        }

        [Fact]
        public void NumberPicturesKeepNoOldDigit()
        {
            Transform slots = new GameObject("num", typeof(RectTransform)).transform;
            for (int i = 0; i < 5; i++)
            {
                new GameObject("d" + i, typeof(RawImage)).transform.SetParent(slots);
            }
            UIManager.Instance.ShowPictrueNum(slots, 42);
            // Digits fill the slots from the right; after 100, redrawing 42 leaves no stray 1 or
            // 0.
            Assert.Equal("---42", Shown(slots));
            UIManager.Instance.ShowPictrueNum(slots, 100);
            Assert.Equal("--100", Shown(slots));
            UIManager.Instance.ShowPictrueNum(slots, 42);
            Assert.Equal("---42", Shown(slots));
            UIManager.Instance.ShowPictrueNum(slots, 123456);
            // 123456 needs six slots and only five exist, so the earlier 42 stays as it was.
            Assert.Equal("---42", Shown(slots));
            UnityEngine.Object.Destroy(slots.gameObject);
        }

        [Fact]
        public void EnvelopeIconsSpawnAtTheStartAndFlyBackToThePool()
        {
            // PanelGame is hidden again at the end only if this test opened it.
            bool hadPanel = UIManager.Instance.GetPanel<PanelGame>() != null;
            UIManager.Instance.ShowPanel<PanelGame>();
            Transform pool = PoolManager.Pools["UIPool"].transform;
            // Counts the active children of the UIPool pool, that is the icons currently out.
            Func<int> icons = () =>
            {
                int n = 0;
                foreach (Transform t in pool)
                {
                    n += t.gameObject.activeSelf ? 1 : 0;
                }
                return n;
            };
            Transform start = new GameObject("start").transform;
            start.position = new Vector3(3, 4, 0);

            UIManager.Instance.InitHBImg(start);
            // One icon at once, 9 to 14 after 0.7 s, and all back in the pool, inactive, by 3.2 s.
            Assert.Equal(1, icons());
            Device.Wait(0.7f);
            Assert.InRange(icons(), 9, 14);
            Device.Wait(2.5f);
            Assert.Equal(0, icons());

            UnityEngine.Object.Destroy(start.gameObject);
            if (!hadPanel)
            {
                UIManager.Instance.HidePanel<PanelGame>();
            }
        }

        [Fact]
        public void HubEventsCallEachCallbackOnceUntilUnregistered()
        {
            MainManager hub = MainManager.Instance;
            int updates = 0, seconds = 0;
            string switches = "";
            Action onUpdate = () => updates++;
            Action onSecond = () => seconds++;
            Action<bool> onSwitch = bo => switches += bo;
            // Each callback is registered twice to show a second registration adds no second call.
            hub.RegisterUpdate(onUpdate);
            hub.RegisterUpdate(onUpdate);
            hub.RegisterOneSecond(onSecond);
            hub.RegisterOneSecond(onSecond);
            hub.RegisterEFSwitch(onSwitch);
            hub.RegisterEFSwitch(onSwitch);

            Device.Wait(1);
            hub.InvokeEFSwitch(false);
            // One second runs 60 frames and one one-second tick; each callback ran once per event,
            // not twice.
            Assert.Equal((60, 1, "False"), (updates, seconds, switches));

            // A single unregister removes a callback that was registered twice: a further second
            // and another switch change nothing.
            hub.UnregisterUpdate(onUpdate);
            hub.UnregisterOneSecond(onSecond);
            hub.UnregisterEFSwitch(onSwitch);
            Device.Wait(1);
            hub.InvokeEFSwitch(true);
            Assert.Equal((60, 1, "False"), (updates, seconds, switches));
        }
    }
}
