using System;
using System.Collections.Generic;
using System.IO;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	public class StartupTests
	{
		private static string NewRunFolder()
		{
			return Path.Combine(Path.GetTempPath(), "dragonfire-test-" + Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void UnlicensedDeviceStopsAtTheStorePopupAndQuitsOnItsButton()
		{
			Game.Setup(NewRunFolder());
			StringWriter screen = new StringWriter();
			List<string> errors = new List<string>();
			Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };

			int code = Game.Run(new StringReader("AcceptButton\nOKButton\n"), screen);

			string shown = screen.ToString();
			Assert.Equal(0, code);
			Assert.True(EngineHost.quitRequested);
			Assert.Contains("image   PublisherLogo", shown);
			Assert.Contains("== LoadingScene ==", shown);
			Assert.Equal(StartUpHelper.State.Error, UnityEngine.Object.FindObjectOfType<StartUpAppSideLoaded>().state);
			Assert.Contains("text    Download the game from the store", shown);
			Assert.True(shown.IndexOf("text    Download the game from the store") < shown.IndexOf("> pressed OKButton"));
			Assert.Empty(errors);
		}

		[Fact]
		public void BehindTheLicenceStepTheNextStepStarts()
		{
			Game.Setup(NewRunFolder());
			StartUpHelper[] steps = null;
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == "LoadingScene")
				{
					steps = UnityEngine.Object.FindObjectOfType<StartUpManager>().startUpSteps;
					steps[0].state = StartUpHelper.State.Completed;
				}
			};
			SceneManager.LoadScene("LoadingScene");

			for (int frame = 0; frame < 10; frame++)
			{
				EngineHost.RunFrame();
			}

			Assert.IsType<StartUpSupportedDevice>(steps[1]);
			Assert.NotEqual(StartUpHelper.State.Waiting, steps[1].state);
			Assert.False(EngineHost.quitRequested);
		}
	}
}
