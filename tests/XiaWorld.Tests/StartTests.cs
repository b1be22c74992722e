using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XiaWorld.Tests
{
	public class StartTests
	{
		// The host example, as a program of its own: the main menu's key check comes once a run.
		static string RunHost(string input)
		{
			// Each run gets a fresh folder, so no run sees another's saves or settings.
			string save = Path.Combine(Path.GetTempPath(), "XiaWorldTests", Guid.NewGuid().ToString("N"));
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "XiaWorldHost.dll") + "\" \"" + save + "\"");
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				p.StandardInput.Write(input);
				// Closing input means the host reaches the end of its input after the last
				// command.
				p.StandardInput.Close();
				// Standard error is drained so its pipe cannot fill and stall the host while
				// standard output is read to the end.
				p.ErrorDataReceived += (s, e) => { };
				p.BeginErrorReadLine();
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(60000));
				return output;
			}
		}

		// a made-up key, and the prompt left empty
		[Theory]
		[InlineData("12345-ABCDE")]
		[InlineData("")]
		public void MainMenuAsksForAKeyAndTheUnreachableKeyServerRefusesIt(string key)
		{
			string output = RunHost("frames 5\ndump\ntype Wnd_Message/input/title " + key + "\nclick Wnd_Message/n27\nframes 30\ndump\n"
				+ "click Wnd_Message/n27\nframes 5\ndump\n");
			// two screens: the third dump never comes, as the game has quit
			string[] screens = output.Split("Window Wnd_MainMenu");
			// Two main menu windows in the output split it into three pieces.
			Assert.Equal(3, screens.Length);
			Assert.Contains("请输入激活码", screens[1]);
			Assert.Contains("激活码错误或者网络异常", screens[2]);
			Assert.DoesNotContain("missed:", output);
		}
	}
}
