using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using DragonFireServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DragonFireHost
{
	/// <summary>
	/// The engine's part of the program: chooses the folders, registers the scene and prefab
	/// builders, runs frames and turns typed lines into touches.
	/// </summary>
	public static class Game
	{
		public const int IdleFrameLimit = 20000;

		public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

		public static LocalServer Server { get; private set; }

		public static void Setup(string runFolder)
		{
			EngineHost.Reset();
			EngineHost.SetFolders(runFolder, Path.Combine(DataFolder, "Resources"));
			if (Server != null)
			{
				Server.Dispose();
			}
			Server = LocalServer.Start(Path.Combine(DataFolder, "Server"));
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
					GameObject button = Touch.FindButton(next);
					if (button != null)
					{
						output.WriteLine("> pressed " + next);
						lines.TryDequeue(out next);
						Touch.Press(button);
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
