/*
 * Keeps saved simulations as JSON files named after their timestamp, in a Simulations folder under
 * the persistent data path, and loads them into a list on first use. Shared simulation settings
 * are stored in PlayerPrefs instead. Saving or removing a file does not change the cached list;
 * LoadSimulations must run again to refresh it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public static class SimulationDataIO
	{
		public static string SimulationFolderPath
		{
			get { return Path.Combine(Application.persistentDataPath, "Simulations"); }
		}

		private static List<SimulationData> _simulations;
		public static List<SimulationData> simulations
		{
			get
			{
				return _simulations ?? (_simulations = LoadSimulations());
			}
		}
		public static List<SimulationData> LoadSimulations()
		{
			Directory.CreateDirectory(SimulationFolderPath);
			
			var simulationList = new List<SimulationData>();
			// Only files matching simulation*.json are read. A file that fails to read or parse is
			// logged and skipped, so one bad file does not stop the rest.
			var filePathList = Directory.GetFiles(SimulationFolderPath, "simulation*.json");
			foreach (var filePath in filePathList)
			{
				try
				{
					var json = File.ReadAllText(filePath);
					var simulation = JsonUtility.FromJson<SimulationData>(json);
					simulationList.Add(simulation);
				}
				catch
				{
					Debug.LogError("Can't parse content of file " + filePath);
				}
			}
			// The new list also replaces the cache behind simulations.
			return _simulations = simulationList;
		}
		
		public static void SaveSimulation(SimulationData simulationData)
		{
			Directory.CreateDirectory(SimulationFolderPath);
			
			// The timestamp is the file's identity: saving two simulations with the same timestamp
			// overwrites the first, because FileMode.Create truncates an existing file.
			var filePath = Path.Combine(SimulationFolderPath, "simulation-" + simulationData.timeStamp +".json");
			
			using (var fileStream = new FileStream(filePath, FileMode.Create))
			{
				using (var streamWriter = new StreamWriter(fileStream))
				{
					var json = JsonUtility.ToJson(simulationData);
					streamWriter.Write(json);
				}
			}
		}
		
		public static void RemoveSimulation(SimulationData simulationData)
		{
			Directory.CreateDirectory(SimulationFolderPath);
			
			var filePath = Path.Combine(SimulationFolderPath, "simulation-" + simulationData.timeStamp +".json");
			// File.Delete does nothing if the file is missing; other failures are logged, not
			// thrown.
			try
			{
				File.Delete(filePath);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
		}
		
		public static SimulationGlobalData LoadSimulationGlobalData()
		{
			var json = PlayerPrefs.GetString("SimulationGlobalData", string.Empty);
			// If no string is stored, default settings are returned.
			if (string.IsNullOrEmpty(json))
			{
				return new SimulationGlobalData();
			}
			return JsonUtility.FromJson<SimulationGlobalData>(json);
		}
		
		public static void SaveSimulationGlobalData(SimulationGlobalData simulationGlobalData)
		{
			string json = JsonUtility.ToJson(simulationGlobalData);
			PlayerPrefs.SetString("SimulationGlobalData", json);
		}
	}
}
