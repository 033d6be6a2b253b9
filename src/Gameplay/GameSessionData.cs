/*
 * Describes a game mode's rule set and reads or writes it in a compact binary form. Write emits
 * the pack hash as an int, then single bytes for the buffer fix mode, the enemy health, a packed
 * flag byte and the randomizer mode, and Read consumes them in the same order. One shared value,
 * LocalCustomGameData, is loaded during type initialisation from a file in persistentDataPath and
 * can be saved back or reloaded.
 */
using System;
using System.IO;
using Sor2NewEra.Menu;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Useful data that defines a specific game session mode. Kind of a collection of scalar and vector values that will interact with Charactes and Stages.
	/// </summary>
	[Serializable]
	public struct GameSessionData
	{
		private static readonly string CustomGameModeFile = Path.Combine(Application.persistentDataPath, "Custom Game Mode.nem");

		public static GameSessionData LocalCustomGameData = GetLocalData();

		public int gamePackHash;

		public bool hasWideScreen;
		public bool hasImprovements;
		public BufferGlitchFixMode bufferGlitchFixMode;
		public EnemiesHealth enemiesHealth;
		public bool hasEnemiesHittingEachOther;
		public bool keepDirectionOnHit;
		public bool hasNinpoKageBunshin;
		public RandomizerMode enemiesRandomizerMode;

		[Serializable]
		public enum BufferGlitchFixMode
		{
			NoFix,
			AllButGroundUpper,
			All
		}

		[Serializable]
		public enum EnemiesHealth
		{
			VeryLow,
			Standard,
			VeryHigh
		}

		[Serializable]
		public enum RandomizerMode
		{
			None,
			OnKO,
			SpawnSwaps1,
			SpawnSwaps2,
			SpawnSwaps3,
			SpawnSwaps4,
			SpawnSwaps5,
			SpawnSwaps6,
			SpawnSwaps7,
			SpawnSwaps8,
			SpawnSwaps9
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(gamePackHash);
			writer.Write((byte)bufferGlitchFixMode);
			writer.Write((byte)enemiesHealth);
			// The flags use bits 0, 1, 2, 4 and 5, and bit 3 is skipped. E.g. wide screen,
			// improvements and keep direction give 1 + 2 + 32 = 35.
			writer.Write((byte)(
				  (hasWideScreen ? 1 << 0 : 0)
				+ (hasImprovements ? 1 << 1 : 0)
				+ (hasNinpoKageBunshin ? 1 << 2 : 0)
				+ (hasEnemiesHittingEachOther ? 1 << 4 : 0)
				+ (keepDirectionOnHit ? 1 << 5 : 0)
				));
			writer.Write((byte)enemiesRandomizerMode);
		}

		public void Read(BinaryReader reader)
		{
			gamePackHash = reader.ReadInt32();
			bufferGlitchFixMode = (BufferGlitchFixMode)reader.ReadByte();
			enemiesHealth = (EnemiesHealth)reader.ReadByte();
			var flags = reader.ReadByte();
			hasWideScreen = (flags & 1 << 0) != 0;
			hasImprovements = (flags & 1 << 1) != 0;
			hasNinpoKageBunshin = (flags & 1 << 2) != 0;
			hasEnemiesHittingEachOther = (flags & 1 << 4) != 0;
			keepDirectionOnHit = (flags & 1 << 5) != 0;
			enemiesRandomizerMode = (RandomizerMode)reader.ReadByte();
		}

		public static void LoadLocalCustomGameData()
		{
			LocalCustomGameData = GetLocalData();
		}

		public static void SaveLocalCustomGameData()
		{
			try
			{
				// File.Create overwrites any existing file. Only IOException is caught and
				// reported; other exceptions propagate to the caller.
				using (FileStream stream = File.Create(CustomGameModeFile))
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						LocalCustomGameData.Write(writer);
					}
				}
			}
			catch (IOException io)
			{
				ErrorDisplayBehaviour.LogError($"Unable to save custom game mode to '{CustomGameModeFile}'", io);
			}
		}

		/// <summary>
		/// A missing file or any read error falls back to the Anniversary preset, so the custom
		/// settings always start from a complete value.
		/// </summary>
		private static GameSessionData GetLocalData()
		{
			try
			{
				if (File.Exists(CustomGameModeFile))
				{
					using (FileStream stream = File.OpenRead(CustomGameModeFile))
					{
						using (BinaryReader reader = new BinaryReader(stream))
						{
							GameSessionData sessionData = new GameSessionData();
							sessionData.Read(reader);
							return sessionData;
						}
					}
				}
			}
			catch (Exception e)
			{
				ErrorDisplayBehaviour.LogError($"Unable to load custom game mode from '{CustomGameModeFile}'", e);
			}

			return GameModes.GetGameSessionDataForGameMode(GameMode.Anniversary);
		}
	}
}
