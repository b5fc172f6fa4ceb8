using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using DragonFireServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DragonFireHost
{
	/// <summary>
	/// The engine's part of the program: chooses the folders, registers the scene and prefab
	/// builders, runs frames and turns typed lines into touches, or into the text of the on-screen
	/// keyboard while it is open.
	/// </summary>
	public static class Game
	{
		public const int IdleFrameLimit = 20000;

		public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

		public static LocalServer Server { get; private set; }

		/// <summary>
		/// The flags the build process writes: a developer build is a development build with the
		/// cheats and the debug logs on; a release build, the start's default, has them off.
		/// </summary>
		public static void SetBuild(bool developer)
		{
			Debug.isDebugBuild = developer;
			AutoBuilderVersion.EnableCheats = developer;
			AutoBuilderVersion.EnableDebugLogs = developer;
		}

		/// <summary>
		/// The game on a device whose data lies in runFolder, with a server started afresh.
		/// </summary>
		public static void Setup(string runFolder)
		{
			SetBuild(false);
			if (Server != null)
			{
				Server.Dispose();
				Server = null;
			}
			Server = LocalServer.Start(Path.Combine(DataFolder, "Server"));
			Restart(runFolder);
		}

		/// <summary>
		/// The game run anew on a device whose data lies in runFolder (the same device, or another
		/// player's), against the server as it stands.
		/// </summary>
		public static void Restart(string runFolder)
		{
			EngineHost.Reset();
			EngineHost.SetFolders(runFolder, Path.Combine(DataFolder, "Resources"));
			EngineHost.hostTable.Clear();
			foreach (string host in LocalServer.HostNames)
			{
				EngineHost.hostTable[host] = Server.Address;
			}
			Scenes.Register();
		}

		public static int Run(TextReader input, TextWriter output)
		{
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			bool inputClosed = false;
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					if (line.Trim().Length > 0)
					{
						lines.Enqueue(line.Trim());
					}
				}
				inputClosed = true;
			});
			reader.IsBackground = true;
			reader.Start();

			ScreenPrinter printer = new ScreenPrinter(output);
			SceneManager.LoadScene("SplashScene");
			int idleFrames = 0;
			while (!EngineHost.quitRequested)
			{
				EngineHost.RunFrame();
				printer.Print();
				string next;
				if (lines.TryPeek(out next))
				{
					if (Device.Send(next))
					{
						output.WriteLine("> " + next);
						lines.TryDequeue(out next);
						idleFrames = 0;
						continue;
					}
					TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
					if (keyboard != null)
					{
						output.WriteLine("> typed " + next);
						lines.TryDequeue(out next);
						keyboard.Type(next);
						idleFrames = 0;
						continue;
					}
					GameObject button = Touch.FindButton(next);
					if (button != null || EngineHost.guiDrawn.Contains("button " + next))
					{
						output.WriteLine("> pressed " + next);
						lines.TryDequeue(out next);
						if (button != null)
						{
							Touch.Press(button);
						}
						else
						{
							EngineHost.PressGUIButton(next);
						}
						idleFrames = 0;
						continue;
					}
				}
				else if (!inputClosed)
				{
					Thread.Sleep(1);
					continue;
				}
				if (++idleFrames > IdleFrameLimit)
				{
					output.WriteLine(lines.TryPeek(out next) ? "No active button named " + next : "No more input.");
					return 1;
				}
			}
			return 0;
		}
	}
}
