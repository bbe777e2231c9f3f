/*
 * Launches the Player as a separate dotnet process and checks, from the scene names it prints to
 * standard output, which screens start-up reaches. A fresh temporary directory gives the
 * first-launch route through config, splash and profile creation. The test output directory, once
 * a profile file has been written there, leads to the main menu instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using Service;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start as a user runs it: the player opens the first scene and GameWorkflow runs its start-up.
	/// </summary>
	public class StartTests : GameTest
	{
		public static string RunPlayer(string workingDirectory, string seconds = "2")
		{
			// The arguments are the Player.dll beside the test assembly, then the seconds value as
			// one more argument.
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " " + seconds);
			info.WorkingDirectory = workingDirectory;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				// Reading all output before WaitForExit keeps the child from blocking on a full
				// output pipe.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}

		[Fact]
		public void FirstLaunchGoesThroughSplashAndConfigToProfileCreation()
		{
			string dir = Directory.CreateTempSubdirectory("start").FullName;
			string output = RunPlayer(dir);
			Assert.Contains("In the scene: 1.config.prefab(Clone)", output);
			Assert.Contains("In the scene: ui.splash.prefab1(Clone)", output);
			Assert.Contains("In the scene: ui.init.profile.prefab(Clone)", output);
		}

		[Fact]
		public void SavedProfileIsLoadedAndTheMainMenuShown()
		{
			// The player runs in this same directory, so it finds the profile written under
			// Data/persistent/profiles.
			string dir = AppContext.BaseDirectory;
			PercistanceService.instance.CreateProfile("Tester");
			Assert.True(File.Exists(Path.Combine(dir, "Data", "persistent", "profiles", "Tester.profile")));

			string output = RunPlayer(dir);
			Assert.Contains("In the scene: ui.mainmenu.prefab(Clone)", output);
			Assert.DoesNotContain("ui.init.profile.prefab", output);
		}
	}
}
