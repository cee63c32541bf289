/*
 * Tests drive a GameRun through clicks, typed slider values and simulated seconds, then check the
 * objects it builds: the two music sources and their crossfade, the volume of a sound effect, the
 * texts' font after a language switch and the state log written to the console. One test runs
 * WebManager against a local HttpListener whose Answer method echoes each request, and the last
 * loads DataBase from Resources.Folder before and after raising one price.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using DataBaseLib;
using GameLogic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ServicesTests
	{
		/// <summary>
		/// Looks up MusicSource1 or MusicSource2 under SoundManager; the tests check which of the
		/// two is playing.
		/// </summary>
		private static AudioSource Music(GameRun game, int source) => game.Find("SoundManager/MusicSource" + source).GetComponent<AudioSource>();

		[Fact]
		public void MenuMusicGoesOnToTheNextTrackThenCrossFadesToGameMusic()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/SettingsButton");
			game.Type("SettingsPanelGui/MusicSlider", "0.5");
			// After 4 seconds menu_1 plays on source 2 at the slider's 0.5; after 120 more seconds
			// source 2 has stopped and source 1 plays menu_2.
			game.Seconds(4);
			Assert.Equal("menu_1", Music(game, 2).clip.name);
			Assert.Equal(0.5f, Music(game, 2).volume, 3);
			game.Seconds(120);
			Assert.False(Music(game, 2).isPlaying);
			Assert.True(Music(game, 1).isPlaying);
			Assert.Equal("menu_2", Music(game, 1).clip.name);

			game.Click("SettingsPanelGui/OkButton");
			game.Click("MainPanelGui/PlayButton");
			game.Click("DifficultyPanelGui/EasyButton");
			game.Click("LevelBoxContainerGui/Container/LevelBoxGui#8");
			// One second into the level both sources sit between 0.01 and 0.49, so the fade is
			// under way; three seconds later source 1 has stopped and source 2 is back at 0.5.
			game.Seconds(1);
			Assert.Equal("game_1", Music(game, 2).clip.name);
			Assert.InRange(Music(game, 1).volume, 0.01f, 0.49f);
			Assert.InRange(Music(game, 2).volume, 0.01f, 0.49f);
			game.Seconds(3);
			Assert.False(Music(game, 1).isPlaying);
			Assert.Equal(0.5f, Music(game, 2).volume, 3);
		}

		[Fact]
		public void SoundEffectsPlayAtTheSetVolume()
		{
			var game = new GameRun().CreateProfile("Alice");
			game.Click("MainPanelGui/SettingsButton");
			game.Type("SettingsPanelGui/SoundSlider", "0.5");
			game.Click("SettingsPanelGui/OkButton");
			var click = game.Find("SoundManager/Select2").GetComponent<AudioSource>();
			Assert.True(click.isPlaying);
			// The click plays at the sound slider times 0.8, so 0.5 gives 0.4.
			Assert.Equal(0.5f * 0.8f, click.volume, 3);
		}

		[Fact]
		public void WebRequestsBringTheAnswerAnErrorOrTimeIsOver()
		{
			// Port 0 makes the system choose a free port; the TcpListener is stopped so
			// HttpListener can take that port.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			using var server = new HttpListener();
			server.Prefixes.Add(url);
			server.Start();
			Task.Run(async () =>
			{
				while (server.IsListening)
					Answer(await server.GetContextAsync());
			});

			var web = new WebManager(new LogMessager());
			var answers = new Dictionary<string, (string, bool)>();
			var start = DateTime.Now;
			// Parameter b holds a space and an ampersand, and the expected echo b=x y&z shows it
			// reaches the server as one value.
			foreach (var (path, type) in new[] { ("get", WebRequestType.Get), ("post", WebRequestType.Post), ("missing", WebRequestType.Get), ("slow", WebRequestType.Post) })
				web.Request(url + path, new Dictionary<string, string> { { "a", "1" }, { "b", "x y&z" } }, type, (text, ok) => answers[path] = (text, ok));
			// The test calls OnUpdate every 20 ms until all four answers are in or 10 seconds have
			// passed.
			while (answers.Count < 4 && DateTime.Now - start < TimeSpan.FromSeconds(10))
			{
				web.OnUpdate();
				Thread.Sleep(20);
			}
			Assert.Equal(("GET a=1, b=x y&z", true), answers["get"]);
			Assert.Equal(("POST a=1, b=x y&z", true), answers["post"]);
			Assert.False(answers["missing"].Item2);
			Assert.Contains("404", answers["missing"].Item1);
			Assert.Equal(("Time is over", false), answers["slow"]);
			// The unanswered slow request gives Time is over, and the elapsed time shows the wait
			// lasted more than 5 seconds.
			Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(5));
		}

		// Echoes the method and the parameters as the server reads them; "missing" is not found, "slow" is never answered.
		private static void Answer(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath;
			if (path == "/slow")
				return;
			// POST parameters come from the body and GET parameters from the query string, and
			// both are parsed alike, so get and post expect the same echo.
			var query = context.Request.HttpMethod == "POST" ? new StreamReader(context.Request.InputStream).ReadToEnd() : context.Request.Url.Query.TrimStart('?');
			context.Response.StatusCode = path == "/missing" ? 404 : 200;
			var fields = HttpUtility.ParseQueryString(query);
			var body = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + string.Join(", ", fields.AllKeys.Select(key => key + "=" + fields[key])));
			context.Response.OutputStream.Write(body);
			context.Response.Close();
		}

		[Fact]
		public void StartLogsTheStateFontsTheTextsAndChecksTheirCharacters()
		{
			var output = new StringWriter();
			var console = Console.Out;
			// Console output is captured for the log checks and restored in finally, even when an
			// assert inside fails.
			Console.SetOut(output);
			try
			{
				var game = new GameRun().CreateProfile("Alice");
				game.Click("MainPanelGui/SettingsButton");
				game.Click("SettingsPanelGui/LanguageButton");
				game.Click("LanguageWindowPanelGui/ScrollArea/ScrollPanel/LanguageButtonGui#2");
				game.Click("LanguageWindowPanelGui/OkButton");
				Assert.Equal("Lato-BlackItalic-small", game.Find("SettingsPanelGui/Caption").GetComponent<Text>().font.name);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("StateMachine: enter, MainMenuState, ", output.ToString());
			Assert.DoesNotContain("Error:", output.ToString());
		}

		[Fact]
		public void ShippedMoneyBalancesAndAnUnbalancedPriceIsCaught()
		{
			Resources.Folder = GameRun.CopyResources();
			new DataBase(new UnityResourceLoader(string.Empty, new LogMessager()), "en").LogBalance();
			var file = Path.Combine(Resources.Folder, "DataBase.json");
			// The first LogBalance passes on the unedited data; once PriceL2 goes from 20 to 21,
			// the same call must throw.
			File.WriteAllText(file, File.ReadAllText(file).Replace("\"PriceL2\": 20,", "\"PriceL2\": 21,"));
			Assert.ThrowsAny<Exception>(() => new DataBase(new UnityResourceLoader(string.Empty, new LogMessager()), "en").LogBalance());
		}
	}
}
