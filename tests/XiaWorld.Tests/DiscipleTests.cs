using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace XiaWorld.Tests
{
	public class DiscipleTests
	{
		private readonly ITestOutputHelper output;

		public DiscipleTests(ITestOutputHelper output)
		{
			this.output = output;
		}

		// A worker taken into the inner sect as setup, with the sect's gong (the promotion through the UI is PracticeTests').
		private static Npc Disciple(int index)
		{
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[index];
			npc.PropertyMgr.Practice.Up2Disciple(SchoolMgr.Instance.GongList[0]);
			Assert.True(Run(() => !Wnd_TalkPanel.Instance.isShowing && !GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect), 20));
			return npc;
		}

		// A click that may bring up a tip talk, closed at once.
		private static void Click(string path)
		{
			Game.Click(path);
			Assert.True(Run(() => !Wnd_TalkPanel.Instance.isShowing, 10));
		}

		// Runs frames closing the tip talks and story windows that stop the game, as the player would.
		private static bool Run(System.Func<bool> done, int frames, float dt = 0.5f)
		{
			return Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/Txt");
				if (GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect))
					UITest.Click("Wnd_StorySelect/selection/0");
				return done();
			}, frames, dt);
		}

		// The line of the screen (UITest.Dump) that shows the named child of a window.
		private static string Shown(string window, string child)
		{
			var lines = UITest.Dump().Split('\n').SkipWhile(l => !l.StartsWith("Window " + window + " ")).Skip(1).TakeWhile(l => !l.StartsWith("Window "));
			return lines.First(l => l.TrimStart().StartsWith(child + ":"));
		}

		[Fact]
		public void SectIsFoundedOnceItHasAnInnerDisciple()
		{
			Game.NewGame();
			// with no inner disciple the create button is greyed
			Click("Wnd_GameMain/MainMenu/School");
			Assert.Contains("grayed", Shown("Wnd_School", "create"));
			Click("Wnd_School/frame/n5");
			Disciple(0);
			// with one, the player names the sect, picks its suffix and founds it
			Click("Wnd_GameMain/MainMenu/School");
			Assert.DoesNotContain("grayed", Shown("Wnd_School", "create"));
			Click("Wnd_School/create");
			Game.Type("Wnd_Message/input/title", "青云");
			Click("Wnd_Message/SuffixBnt");
			Click("Wnd_SelectCommon/n25/0");
			Click("Wnd_SelectCommon/n27");
			Click("Wnd_Message/n27");
			Assert.True(SchoolMgr.Instance.Created);
			Assert.Equal(g_emSchoolLevel.Zhai, SchoolMgr.Instance.Level);
			Assert.Equal("青云派", SchoolMgr.Instance.Name);
			Assert.Contains("\"青云派\"", Shown("Wnd_School", "frame"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
