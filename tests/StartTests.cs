/*
 * End-to-end tests that boot the game from a new save and read its screen as text, send it typed
 * commands, and drive a WebRequest against a local HTTP listener. Each test runs its body inside
 * Fresh. The first two create a save with NewSave and start the game with Boot before reading
 * Screen or sending commands through Do.
 */
using AFramework;
using DunkMaster;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void The_scene_builds_and_the_game_reaches_its_first_enemy()
        {
            string save = NewSave();
            Fresh(() =>
            {
                // Booting with tutorials not done must leave the tutorial running, as the later
                // check on OnTutorial confirms.
                var screen = Boot(save, tutorialsDone: false).Screen();
                Assert.Contains("GoldAmount: 0", screen);
                Assert.Contains("DiamondAmount: 0", screen);
                Assert.Contains("HPText: 100", screen);
                Assert.Contains("LevelProgressText: Lv 1", screen);
                Assert.True(SingletonMono<BoosterManager>.instance.Inited && SingletonMono<MainCharacter>.instance.Inited);
                Assert.NotNull(Target());
                Assert.True(SingletonMono<TutorialManager>.instance.OnTutorial);
                Assert.DoesNotContain("popups:", screen); // the daily reward starts on the second day
            });
        }
    
        [Fact]
        public void A_wrong_command_a_covered_play_area_or_a_name_with_nothing_to_click_change_nothing()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Assert.StartsWith("Unknown command 'jump'", game.Do("jump"));
                Assert.StartsWith("Unknown command", game.Do("tap many"));
                Assert.StartsWith("Nothing active to click named 'ShopTab/CloseButton'", game.Do("click ShopTab/CloseButton"));
                // The three clicks are joined so the check passes if any of them answers with a
                // list of matching candidates.
                Assert.Contains("could be:", game.Do("click UpgradeButton") + game.Do("click MainCharacterButton") + game.Do("click UpgradeButton"));
                foreach (var parent in new[] { "A", "B" }) // a path end that two objects share, neither by its whole name or path
                {
                    // Each Buy object carries a Button and sits under A/Row or B/Row, which makes
                    // both of them candidates for the click in the next check.
                    var row = new GameObject("Row").transform;
                    row.SetParent(new GameObject(parent).transform);
                    new GameObject("Buy").AddComponent<UnityEngine.UI.Button>().transform.SetParent(row);
                }
                Assert.StartsWith("'Row/Buy' could be: A/Row/Buy, B/Row/Buy", game.Do("click Row/Buy"));
                // The frame count is read before the refused tap, so the check after it shows that
                // no frame was advanced.
                int frame = Time.frameCount;
                Assert.StartsWith("The play area is covered", game.Do("tap 5"));
                Assert.Equal(frame, Time.frameCount);
            });
        }

        [Fact]
        public void A_web_request_gets_with_headers_and_posts_its_params_to_a_local_server()
        {
            Fresh(() =>
            {
                var listener = new System.Net.HttpListener();
                // The process id picks a port in 20000 to 39999; for example, id 12345 gives
                // 32345. Different processes get different ports unless their ids differ by a
                // multiple of 20000.
                int port = 20000 + System.Environment.ProcessId % 20000;
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                System.Threading.Tasks.Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++) // a third request gets no answer
                    {
                        var context = listener.GetContext();
                        var body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                        // The server echoes the method, the X-Key header and the body, so one
                        // reply string confirms all three.
                        var answer = System.Text.Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Headers["X-Key"] + " " + body);
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
                // The new MonoBehaviour hosts the request's coroutine.
                var runner = new GameObject("web").AddComponent<MonoBehaviour>();
                string Request(bool post)
                {
                    var request = new WebRequest();
                    string result = null;
                    request.SetUrl("http://127.0.0.1:" + port + "/");
                    if (post) request.AddParam("level", "7");
                    request.Addheader("X-Key", "abc");
                    request.SetCallback(answer => result = answer);
                    runner.StartCoroutine(request.StartRequest());
                    // Up to 1500 frames with a 10 ms sleep each run over fifteen seconds, which
                    // outlasts the ten-second timeout the third call expects.
                    for (int i = 0; i < 1500 && result == null; i++)
                    {
                        Host.Frame();
                        System.Threading.Thread.Sleep(10);
                    }
                    return result;
                }
                // A GET sends no body, so the reply ends at the header value followed by a
                // trailing space.
                Assert.Equal("GET abc ", Request(false));
                // Adding a param turns the request into a POST whose body is level=7.
                Assert.Equal("POST abc level=7", Request(true));
                Assert.Equal("Request timeout", Request(false)); // after ten seconds
                listener.Stop();
            });
        }
    }
}
