/*
 * Holds the global, static settings of the current game session and the player's preferences, and
 * converts them to a compact binary form. Write and Read must handle fields in exactly the same
 * order and widths, starting with a Major.Minor version string that Read checks first.
 * SaveToPlayerPrefs stores preferences and players as Base64 under "config", plus the two volumes
 * under their own keys, and LoadFromPlayerPrefs reads them back. The derived properties combine
 * the chosen mode with the preferences to decide rules such as friendly damage and whether a play
 * counts as valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public static class GameSessionConfiguration
	{
		private static readonly string SessionConfigPrefs = "config";
		private static readonly string SoundsVolumePrefs = "sound";
		private static readonly string MusicVolumePrefs = "music";

		/// <summary>
		/// Version in the form Major.Minor (build version ignored).
		/// </summary>
		public static string ApplicationMajorMinor = GetMajorAndMinorFromVersion(Application.version);

		public const bool UseInterpolation = true;
		/// <summary>
		/// Lag emulation applies only in Classic mode, whatever the stored preference.
		/// </summary>
		public static bool EmulateClassicLag => gameMode == GameMode.Classic && emulateClassicLag;

		// --- SELECT MODE ---
		public static GameMode gameMode = GameMode.Anniversary;
		public static GameSessionData data = GameModes.GetGameSessionDataForGameMode(GameMode.Anniversary);

		// --- SELECT TEAM & PALETTES ---
		public static int[] playersPackHash = { ContentPacks.OriginalPackHash, ContentPacks.OriginalPackHash, ContentPacks.OriginalPackHash, ContentPacks.OriginalPackHash };
		public static int[] playersId = { 2, -1, -1, -1 }; //guest 2, inactive -1
		public static int[] playersPaletteId = new int[] { 0, 0, 0, 0 };
		public static bool[] playersUseAdvancedControls = { true, true, true, true };

		/// <summary>
		/// Mode rules override the preference: the ninpo flag turns friendly damage off, Classic
		/// turns it on, and only the other modes use hasFriendlyDamage.
		/// </summary>
		public static bool HasFriendlyDamage
		{
			get
			{
				if(data.hasNinpoKageBunshin)
				{
					return false;
				}

				if (gameMode == GameMode.Classic)
				{
					return true;
				}
				return hasFriendlyDamage;
			}
		}
		/// <summary>
		/// Classic mode forces smooth controls off.
		/// </summary>
		public static bool UseSmoothControls => gameMode == GameMode.Classic ? false : useSmoothControls;

		// --- PREFERENCES ---
		public static int difficulty = 4;
		public static int startingLives = 4;
		public static int startingContinues = 3;
		public static float soundsVolume = 1;
		public static float musicVolume = 0.5f;
		public static float scanlines;
		public static Filter filter = Filter.None;
		public static bool useDarkerColors = true;
		public static bool stretchImage = true;
		public static VisualEnhancements visualEnhancements = VisualEnhancements.ChargeBlink | VisualEnhancements.RecoveryBlink;

		[Flags]
		public enum VisualEnhancements
		{
			None = 0,
			ChargeBlink = 1 << 0,
			RecoveryBlink = 1 << 1,
			ColoredIcons = 1 << 2
		}

		public static bool shareLivesOnGameOver = false;
		public static bool hasFriendlyDamage = false;
		public static bool useSmoothControls = true;
		public static bool emulateClassicLag = false;
		public static string recordedInputFilePath = null;
		public static string recordedSplitsFilePath = null;

		public static SpeedrunService.SpeedrunReferenceMode speedrunMode;

		// --- LEVEL SELECT ---
		public static int levelSelect = 0;
		public static int sceneSelect = 0;
		public static bool UsedSaveStates = false;

		public static bool UseRecordedInput => recordedInputFilePath != null;
		public static bool IsValidPlay => IsValidGameModeForPlayOrReplay && !UseRecordedInput;
		/// <summary>
		/// A play counts only when the mode is not Custom, no save states were used, it starts from
		/// level and scene 0, and it has at most 3 continues. IsValidPlay also excludes playback of
		/// recorded input, and AchievementsQueueBehavior hides itself when IsValidPlay is false.
		/// </summary>
		public static bool IsValidGameModeForPlayOrReplay => gameMode != GameMode.Custom && !UsedSaveStates && levelSelect == 0 && sceneSelect == 0 && startingContinues <= 3;

		public static bool UseAdvancedControls(int playerId)
		{
			return playersUseAdvancedControls[playerId];
		}

		/// <summary>
		/// Returns null for an inactive slot (negative id) or a negative pack hash, and also when
		/// the pack lookup yields null.
		/// </summary>
		public static AEntityData GetSelectedEntity(int playerId)
		{
			int packHash = playersPackHash[playerId];
			int entityId = playersId[playerId];
			if (packHash < 0 || entityId < 0)
			{
				return null;
			}
			else
			{
				return ContentPacks.Get(packHash)?.GetEntity(entityId);
			}
		}

		/// <param name="version">The version string as major.minor.build.revision.</param>
		/// <returns>The version string as major.minor.</returns>
		private static string GetMajorAndMinorFromVersion(string version)
		{
			int firstDotIndex = version.IndexOf('.');
			if (firstDotIndex < 0)
			{
				return version + ".0";
			}
			else
			{
				int secondDotIndex = version.IndexOf('.', firstDotIndex + 1);
				if (secondDotIndex < 0)
				{
					return version;
				}
				else
				{
					return version.Substring(0, secondDotIndex);
				}
			}
		}

		/// <summary>
		/// The three flags choose which optional blocks follow the header that is always written.
		/// Read must be called with the same flags, or the later fields are misread. Numbers are
		/// narrowed to bytes or shorts, so difficulty, lives, continues, levelSelect and
		/// sceneSelect must fit in 0–255, and player ids must fit in the short range.
		/// </summary>
		public static void Write(BinaryWriter writer, bool includePreferences, bool includeSessionData, bool includePlayers)
		{
			writer.Write(ApplicationMajorMinor);

            writer.Write((byte)gameMode);
			writer.Write((byte)difficulty);
			writer.Write((byte)startingLives);
			writer.Write((byte)startingContinues);
			writer.Write(shareLivesOnGameOver);
			writer.Write(hasFriendlyDamage);
			writer.Write(useSmoothControls);
			writer.Write(emulateClassicLag);

			if (includePreferences)
			{
				writer.Write(soundsVolume);
				writer.Write(musicVolume);
				writer.Write((byte)filter);
				writer.Write(useDarkerColors);
				writer.Write(scanlines);
				writer.Write(stretchImage);
				writer.Write((byte)speedrunMode);
				writer.Write((byte)visualEnhancements);
			}

			if (includePlayers)
			{
				// The player arrays are indexed up to Players.Count, so they must be at least that
				// long.
				for (int i = 0; i < Players.Count; i++)
				{
					writer.Write(playersPackHash[i]);
					writer.Write((short)playersId[i]);
					writer.Write((byte)playersPaletteId[i]);
					writer.Write(playersUseAdvancedControls[i]);
				}
			}

			if (includeSessionData)
			{
				writer.Write((byte)levelSelect);
				writer.Write((byte)sceneSelect);
				// Custom settings are written only for Custom mode; other modes are rebuilt from
				// their preset on read.
				if (gameMode == GameMode.Custom)
				{
					data.Write(writer);
				}
			}
		}

		public static bool IsVersionCompatible(string version)
		{
			return AreVersionsCompatible(version, ApplicationMajorMinor);
		}

		public static bool AreVersionsCompatible(string version, string thisVersion)
		{
			// Ignore the build number of the version.
			version = GetMajorAndMinorFromVersion(version);
			thisVersion = GetMajorAndMinorFromVersion(thisVersion);

			// This is a plain string comparison after trimming, so "1.2.9" and "1.2" match but
			// "1.10" and "1.1" do not.
			return version == thisVersion;
		}

		public static void Read(BinaryReader reader, bool includePreferences, bool includeSessionData, bool includePlayers)
		{
			string currentVersion = ApplicationMajorMinor;
			string storedVersion = reader.ReadString();
			// The exception is thrown before any field changes, so a mismatched stream leaves the
			// configuration as it was.
			if (!AreVersionsCompatible(storedVersion, currentVersion))
			{
				throw new InvalidDataException("Game version mismatch. Got " + storedVersion + ", expected " + currentVersion);
			}

			gameMode = (GameMode)reader.ReadByte();
			difficulty = reader.ReadByte();
			startingLives = reader.ReadByte();
			startingContinues = reader.ReadByte();
			shareLivesOnGameOver = reader.ReadBoolean();
			hasFriendlyDamage = reader.ReadBoolean();
			useSmoothControls = reader.ReadBoolean();
			emulateClassicLag = reader.ReadBoolean();

			if (includePreferences)
			{
				soundsVolume = reader.ReadSingle();
				musicVolume = reader.ReadSingle();
				filter = (Filter)reader.ReadSByte();
				useDarkerColors = reader.ReadBoolean();
				scanlines = reader.ReadSingle();
				stretchImage = reader.ReadBoolean();
				speedrunMode = (SpeedrunService.SpeedrunReferenceMode)reader.ReadByte();
				visualEnhancements = (VisualEnhancements)reader.ReadByte();

				// Always enabled.
				stretchImage = true;
			}

			if (includePlayers)
			{
				for (int i = 0; i < Players.Count; i++)
				{
					playersPackHash[i] = reader.ReadInt32();
					playersId[i] = reader.ReadInt16();
					playersPaletteId[i] = reader.ReadByte();
					playersUseAdvancedControls[i] = reader.ReadBoolean();
				}
			}

			if (includeSessionData)
			{
				levelSelect = reader.ReadByte();
				sceneSelect = reader.ReadByte();

				if (gameMode == GameMode.Custom)
				{
					data.Read(reader);
				}
				else
				{
					// Non-custom modes carry no custom data in the stream, so data is reset here
					// to the mode's preset.
					data = GameModes.GetGameSessionDataForGameMode(gameMode);
				}
			}
		}

		public static string WriteToString()
		{
			MemoryStream stream = new MemoryStream();
			// Only preferences and players are written; level, scene and custom session data are
			// not part of the saved preferences.
			Write(new BinaryWriter(stream), true, false, true);
			return Convert.ToBase64String(stream.ToArray());
		}

		public static void SaveToPlayerPrefs()
		{
			// Save array in PlayerPrefs using Base64 encoding.
			PlayerPrefs.SetString(SessionConfigPrefs, WriteToString());
			PlayerPrefs.SetFloat(SoundsVolumePrefs, soundsVolume);
			PlayerPrefs.SetFloat(MusicVolumePrefs, musicVolume);
		}

		private static void ReadFromString(string stringValue)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(stringValue)));
			try
			{
				// A failure partway through leaves the fields read so far with their new values.
				// The exception is only logged.
				Read(reader, true, false, true);
			}
			catch (Exception exception)
			{
				Debug.LogWarning("Unable to load preferences " + exception);
			}
		}

		public static void LoadFromPlayerPrefs()
		{
			string stringValue = PlayerPrefs.GetString(SessionConfigPrefs, null);
			if (stringValue == null || stringValue.Length == 0)
			{
				// No stored data, keep everything as defaults.
				return;
			}

			ReadFromString(stringValue);

			// The separately stored volumes replace the ones just read from the Base64 blob.
			// GetFloat returns 0 when a key is missing.
			soundsVolume = PlayerPrefs.GetFloat(SoundsVolumePrefs);
			musicVolume = PlayerPrefs.GetFloat(MusicVolumePrefs);
		}

		/// <summary>
		/// Joins the sorted names of all active players with " - "; e.g. active names "B" and "A"
		/// give "A - B". Names come from the pack in data.gamePackHash, not from playersPackHash.
		/// At least one player must be active, because the first name is read unconditionally.
		/// </summary>
		public static string GetPlayersNamesInSingleString()
		{
			List<string> nameList = new List<string>();
			var pack = ContentPacks.Get(data.gamePackHash);
			foreach (var entityId in playersId)
			{
				if (entityId < 0)
					continue;
				nameList.Add(pack.GetEntity(entityId).Name);
			}
			nameList.Sort();

			StringBuilder builder = new StringBuilder();
			builder.Append(nameList[0]);
			for (int i = 1; i < nameList.Count; i++)
			{
				builder.Append(" - ");
				builder.Append(nameList[i]);
			}
			return builder.ToString();
		}
	}
}
