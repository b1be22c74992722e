using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainMenuAsksForAKeyAndTheUnreachableKeyServerRefusesIt()
		{
			Game.Start();
			Host.Frames(5);
			Assert.Contains("请输入激活码", UITest.Dump());
			Assert.Contains("Wnd_MainMenu", UITest.Dump());

			Game.Type("Wnd_Message/input/title", "12345-ABCDE");
			Game.Click("Wnd_Message/n27");
			Host.Frames(30);
			Assert.Contains("激活码错误或者网络异常", UITest.Dump());
			Assert.Equal("", PlayerPrefs.GetString("GameKey"));

			Game.Click("Wnd_Message/n27");
			Assert.True(Host.Quit);
		}
	}
}
