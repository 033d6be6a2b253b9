/*
 * Tracks split times for a run and compares them with stored personal-best, gold and reference
 * splits kept as binary files under the persistent data folder. The constructor loads the files
 * and subscribes to scene-end, scene-cancel and game-end events. OnSplit records the cumulative
 * time at each scene end and updates golds, and OnGameEnded writes a new personal best. Close must
 * be called to unsubscribe and to save improved golds. Passing a reference path selects replay
 * mode, where only that file is read and no splits are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sor2NewEra.Menu;
using Sor2NewEra.RomExtract;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class SpeedrunService
	{
		public enum SpeedrunReferenceMode
		{
			None,
			PersonalBest,
			Reference,
		}

		public const string Separator = " - ";
		private const string SplitsExtension = ".nep";
		public const string SplitsPBFileSufix = Separator + "Best" + SplitsExtension;
		public const string SplitsGoldFileSufix = Separator + "Gold" + SplitsExtension;
		private const string SplitsReferenceFileSufix = Separator + "Reference" + SplitsExtension;

		private static readonly string SplitsPath = Path.Combine(Application.persistentDataPath, "Best Times");

		/// <summary>
		/// currentSplits, pbSplits and referenceSplits hold cumulative times, while goldSplits and
		/// newGoldSplits hold per-scene durations, matching how each is read or written.
		/// </summary>
		private List<int> currentSplits;
		private List<int> pbSplits;
		private List<int> referenceSplits;
		private List<int> goldSplits;
		/// <summary>
		/// Created only when a split beats its gold; Close writes it only if it exists.
		/// </summary>
		private List<int> newGoldSplits;
		private bool gameEnded;
		private string customReferenceFilePath;

		private bool IsReplay => customReferenceFilePath != null;

		/// <summary>
		/// Files are named after the players' names joined into one string, inside the mode and
		/// difficulty folder from GetBaseFilePath.
		/// </summary>
		private string GoldSplitsFilePath => Path.Combine(GetBaseFilePath(), GameSessionConfiguration.GetPlayersNamesInSingleString() + SplitsGoldFileSufix);
		private string PBSplitsFilePath => Path.Combine(GetBaseFilePath(), GameSessionConfiguration.GetPlayersNamesInSingleString() + SplitsPBFileSufix);
		private string ReferenceSplitsFilePath => Path.Combine(GetBaseFilePath(), GameSessionConfiguration.GetPlayersNamesInSingleString() + SplitsReferenceFileSufix);

		public SpeedrunService(string referenceFilePath)
		{
			currentSplits = new List<int>(RomGuide.NumScenes);
			customReferenceFilePath = referenceFilePath;
			
			if (!IsReplay)
			{
				// PB must load before LoadSplitsReference, which reuses pbSplits in PersonalBest
				// mode.
				LoadSplitsGold();
				LoadSplitsPB();
			}

			LoadSplitsReference();

			SceneEndEffect.OnPlayEvent += OnSplit;
			SceneEndEffect.OnCancelEvent += CancelLastSplit;
			GameEndTrigger.OnPlayEvent += OnGameEnded;
		}

		private void CreatePath(string path)
		{
			Directory.CreateDirectory(SplitsPath);
			Directory.CreateDirectory(path);
		}

		public void Close()
		{
			SceneEndEffect.OnPlayEvent -= OnSplit;
			SceneEndEffect.OnCancelEvent -= CancelLastSplit;
			GameEndTrigger.OnPlayEvent -= OnGameEnded;

			if (!IsReplay && newGoldSplits != null)
			{
				string basePath = GetBaseFilePath();
				
				try
				{
					CreatePath(basePath);
					WriteSplits(newGoldSplits, GoldSplitsFilePath, false);
				}
				catch (Exception e)
				{
					ErrorDisplayBehaviour.LogError($"Failed to write splits to \"{basePath}\"", e);
				}
			}
		}

		private void OnSplit(int globalTime, int a)
		{
			// id is the new split's index, taken before the add; globalTime is the run's
			// cumulative time at this scene end.
			int id = currentSplits.Count;
			currentSplits.Add(globalTime);
			int difference = GetLastTimeDifference();
			UpdateGold(id, difference);
		}

		private int GetLastTimeDifference()
		{
			return GetTimeDifference(currentSplits, currentSplits.Count - 1);
		}
		
		private int GetTimeDifference(List<int> splits, int splitId)
		{
			if (splitId < 0 || splitId >= splits.Count)
			{
				return 0;
			}
			
			// Turns a cumulative list into one scene's duration. For [100, 250, 370], split 2
			// gives 370 − 250 = 120 and split 0 gives 100; ids out of range give 0.
			return splits[splitId] - (splitId > 0 ? splits[splitId - 1] : 0);
		}

		private void UpdateGold(int splitId, int timeDifference)
		{
			if (IsReplay || !IsGold(splitId, timeDifference))
			{
				return;
			}

			if (newGoldSplits == null)
			{
				// Starts from the stored golds, so scenes not beaten in this run keep their old
				// best when the list is written.
				newGoldSplits = goldSplits != null
					? new List<int>(goldSplits)
					: new List<int>(RomGuide.NumScenes);
			}
			
			if (splitId >= newGoldSplits.Count)
			{
				// Pads with zeros when the stored golds are shorter than this run; with 3 stored
				// and split 5, indices 3 to 5 are added.
				while (splitId >= newGoldSplits.Count)
				{
					newGoldSplits.Add(0);
				}
			}

			newGoldSplits[splitId] = timeDifference;
		}

		public bool HasGoldInformation()
		{
			// True when the stored golds reach past the splits done so far, that is, a gold exists
			// for the next scene.
			return goldSplits != null && goldSplits.Count > currentSplits.Count;
		}

		public int GetSceneDifferenceToReferenceTime()
		{
			if (referenceSplits == null || referenceSplits.Count == 0)
			{
				return 0;
			}

			// The current scene's duration minus the reference's duration for that scene, so a
			// positive value means slower. With reference [100, 250] and current [90, 260], the
			// second scene gives 170 − 150 = 20.
			return GetLastTimeDifference() - GetTimeDifference(referenceSplits, currentSplits.Count - 1);
		}

		public int GetCurrentTarget()
		{
			// Returns the reference's cumulative time at the end of the next scene, or -1 once the
			// run has as many splits as the reference.
			if (referenceSplits == null || currentSplits.Count >= referenceSplits.Count)
			{
				return -1;
			}

			return referenceSplits[currentSplits.Count];
		}

		private bool IsGold(int splitId, int timeDifference)
		{
			// With no gold for this scene, any time counts as gold; a tie with the stored gold
			// does not.
			if (goldSplits == null || goldSplits.Count <= splitId)
			{
				return true;
			}

			return timeDifference < goldSplits[splitId];
		}

		public bool WasGold()
		{
			return IsGold(currentSplits.Count - 1, GetLastTimeDifference());
		}
		
		private void CancelLastSplit()
		{
			if (currentSplits.Count > 0)
			{
				currentSplits.RemoveAt(currentSplits.Count - 1);
			}
		}

		public static string GetBaseFilePath()
		{
			return GetBaseFilePath(GameSessionConfiguration.difficulty, GameSessionConfiguration.gameMode);
		}

		public static string GetBaseFilePath(int difficulty, GameMode gameMode)
		{
			// Difficulties map onto the text table in pairs: values 2 and 3 both use entry 1.
			string difficultyString = RomGuide.DifficultiesText[difficulty / 2];
			return Path.Combine(SplitsPath, gameMode.ToString(), difficultyString);
		}

		/// <summary>
		/// Gets a list of files with all PBs of this title+difficulty+mode
		/// </summary>
		public static string[] ListPBs(int difficulty, GameMode gameMode)
		{
			string basePath = GetBaseFilePath(difficulty, gameMode);

			if (!Directory.Exists(basePath))
			{
				return null;
			}

			// Matches each file ending in " - Best.nep", one per combination of player names.
			return Directory.GetFiles(basePath, $"*{SplitsPBFileSufix}");
		}

		public static List<int> ReadSplits(string filePath, bool toCumulativeTimes)
		{
			List<int> splits = new List<int>(RomGuide.NumScenes);
			
			using (var reader = new BinaryReader(File.OpenRead(filePath)))
			{
				var stream = reader.BaseStream;
				int totalTime = 0;

				// Reads while at least four bytes remain and ignores a trailing 1 to 3 bytes, so a
				// 10-byte file gives two values.
				while (stream.Position < (stream.Length - 3))
				{
					int splitsDiff = reader.ReadInt32();
					if (toCumulativeTimes)
					{
						// With cumulation, stored durations 100, 150, 120 become 100, 250, 370.
						totalTime += splitsDiff;
						splitsDiff = totalTime;
					}
					splits.Add(splitsDiff);
				}
			}

			return splits;
		}

		private void LoadSplitsReference()
		{
			string filePath;

			if (IsReplay)
			{
				filePath = customReferenceFilePath;
			}
			else
			{
				if (GameSessionConfiguration.speedrunMode == SpeedrunReferenceMode.None)
				{
					return;
				}

				if (GameSessionConfiguration.speedrunMode == SpeedrunReferenceMode.PersonalBest)
				{
					// Shares the pbSplits list object, so a missing PB also leaves the reference
					// null.
					referenceSplits = pbSplits;
					return;
				}

				filePath = ReferenceSplitsFilePath;
			}

			try
			{
				// On a read failure referenceSplits stays null, which
				// GetSceneDifferenceToReferenceTime treats as 0 and GetCurrentTarget as -1.
				referenceSplits = ReadSplits(filePath, true);
			}
			catch (Exception e)
			{
				ErrorDisplayBehaviour.LogWarning($"Unable to read reference splits from {filePath}", e);
			}
		}

		private void LoadSplitsGold()
		{
			string filePath = GoldSplitsFilePath;

			try
			{
				goldSplits = ReadSplits(filePath, false);
			}
			catch (Exception e)
			{
				Debug.LogWarning($"Unable to read gold splits from {filePath}: {e}");
				// A missing gold file leaves an empty list, so every split of the first run counts
				// as gold.
				goldSplits = new List<int>(RomGuide.NumScenes);
			}
		}

		private void LoadSplitsPB()
		{
			string filePath = PBSplitsFilePath;
			
			try
			{
				pbSplits = ReadSplits(filePath, true);
			}
			catch (Exception e)
			{
				Debug.LogWarning($"Unable to read PB splits from {filePath}: {e}");
				// A null PB makes any finished run a new personal best.
				pbSplits = null;
			}
		}

		private void WriteSplits(List<int> splits, string filePath, bool fromCumulativeTimes)
		{
			using (var writer = new BinaryWriter(File.Create(filePath)))
			{
				int totalTime = 0;

				foreach (var splitTime in splits)
				{
					int splitDifference = splitTime;

					if (fromCumulativeTimes)
					{
						// Turns cumulative times back into durations: 100, 250, 370 are written as
						// 100, 150, 120.
						splitDifference -= totalTime;
						totalTime += splitDifference;
					}

					writer.Write(splitDifference);
				}
			}
		}
		
		public bool IsNewPersonalBest()
		{
			return gameEnded && (pbSplits == null ||
				currentSplits.Count > pbSplits.Count ||
				currentSplits.Count == pbSplits.Count && currentSplits[currentSplits.Count - 1] < pbSplits[pbSplits.Count - 1]);
		}

		private void OnGameEnded(int a)
		{
			if (gameEnded)
			{
				Debug.LogWarning("Calling OnGameEnded multiple times... ignoring");
				return;
			}
			
			gameEnded = true;

			string basePath = GetBaseFilePath();
			
			try
			{
				// The folder is created even in replay mode, but the PB file is written only for a
				// live run that beats it.
				CreatePath(basePath);

				if (!IsReplay && IsNewPersonalBest())
				{
					WriteSplits(currentSplits, PBSplitsFilePath, true);
				}
			}
			catch (Exception e)
			{
				ErrorDisplayBehaviour.LogError($"Failed to write splits to \"{basePath}\"", e);
			}
		}
		
		public static string GetFullTimeText(int numFrames)
		{
			// Frames become seconds through the fixed time step. At a 0.02 s step, 3125 frames are
			// 62.5 s and print as "01:02.50".
			TimeSpan time = TimeSpan.FromSeconds(numFrames * Time.fixedDeltaTime);
			if (time.Hours > 0)
			{
				return time.ToString(@"h\:mm\:ss\.ff");
			}
			else if (time.Minutes > 0)
			{
				return time.ToString(@"mm\:ss\.ff");
			}
			return time.ToString(@"ss\.ff");
		}

		public static string GetShortTimeText(int numFrames)
		{
			TimeSpan time = TimeSpan.FromSeconds(numFrames * Time.fixedDeltaTime);
			if (time.Hours > 0)
			{
				return time.ToString(@"h\:mm");
			}
			else if (time.Minutes > 0)
			{
				return time.ToString(@"mm\:ss");
			}
			// Under a minute this matches the full format; above a minute the fraction is dropped,
			// and above an hour the seconds are dropped as well.
			return time.ToString(@"ss\.ff");
		}
	}
}
