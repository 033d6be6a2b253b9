/*
 * Tracks the 30 achievements, decides when each is earned and stores in PlayerPrefs the highest
 * difficulty reached for each, under "Ach_" plus the achievement's integer value. A constructed
 * instance subscribes to the AchievementTrigger and AchievementResetTrigger events and must be
 * closed with Close to unsubscribe. Each trigger goes to the AchievementProgress object at the
 * same index. When that object reports completion, the static OnAchievementEvent is raised with
 * the description and any unlock messages. The static properties read saved progress to tell which
 * extra modes are unlocked.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class AchievementsService
	{
		/// <summary>
		/// Values are saved as ints and compared with &gt;=, so the declared order is what decides
		/// whether an achievement or unlock counts as reached at a given difficulty.
		/// </summary>
		public enum AchievedDifficulty
		{
			NotAchieved = -1, // Can't be in save file. Default value if no data is saved.
			VeryEasy = 0,
			Easy = 1,
			Normal = 2,
			Hard = 3,
			VeryHard = 4,
			Mania = 5,
			SuperMania = 6,
			MegaMania = 7
		}
		public enum Achievement
		{
			Walkthrough = 0,
			EverybodyIn,
			LookoutBelow,
			TooDeep,
			DoBaseball,
			ItsLikeBoo,
			HaraKiri,
			BicycleRace,
			HomeRun,
			HandGrenade,
			Handshake,
			PlumberBros,
			Talk,
			CatchThis,
			KuzushiKake,
			Knockout,
			BackwardHit,
			UpperGround,
			NoStruggle,
			GetDaTurkey,
			Moonwalker,
			Max1CC,
			Axel1CC,
			Blaze1CC,
			Skate1CC,
			UpsetVelits,
			CrowdControl,
			Combo,
			JetLag,
			Coop
		}
		/// <summary>
		/// This array is indexed by the Achievement value, so its order has to follow the enum.
		/// These strings are also the text shown by the achievements queue.
		/// </summary>
		public static readonly string[] AchievementsDescription =
		{
			"Walkthrough",
			"Everybody In",
			"Lookout Below",
			"Too deep",
			"DO! Baseball",
			"It's like Boo",
			"Hara-Kiri",
			"Bicycle Race",
			"Home Run",
			"Hand Grenade",
			"Handshake",
			"Plumber Bros",
			"Talk",
			"Catch this",
			"Kuzushi Kake",
			"Knockout",
			"Backward Hit",
			"Upper Ground",
			"No Struggle",
			"Get da Turkey",
			"Moonwalker",
			"Maxamania",
			"Dragon Eye",
			"Lambada",
			"Hell wheels",
			"Upset Velits",
			"Crowd Control",
			"Combo",
			"Jet Lag",
			"Coop"
		};
		public static int AchievementsCount = AchievementsDescription.Length;

		public static event Action<string> OnAchievementEvent;


		private const string PlayerPrefsPrefix = "Ach_";

		private static readonly string WalkthroughPrefsKey = PlayerPrefsPrefix + ((int)Achievement.Walkthrough).ToString();
		private static readonly string CrowdControlPrefsKey = PlayerPrefsPrefix + ((int)Achievement.CrowdControl).ToString();

		/// <summary>
		/// Unlocks are derived from the saved Walkthrough and CrowdControl levels; e.g. a
		/// Walkthrough saved at Hard (3) gives Custom Mode but not Mania, which needs VeryHard (4).
		/// </summary>
		public static bool AchievedCustomMode => PlayerPrefs.GetInt(WalkthroughPrefsKey, 0) >= (int)AchievedDifficulty.Normal;
		public static bool AchievedNinpoKageBunshinMode => PlayerPrefs.GetInt(CrowdControlPrefsKey, 0) >= (int)AchievedDifficulty.Normal;

		public static bool AchievedMania => PlayerPrefs.GetInt(WalkthroughPrefsKey, 0) >= (int)AchievedDifficulty.VeryHard;
		public static bool AchievedSuperMania => PlayerPrefs.GetInt(WalkthroughPrefsKey, 0) >= (int)AchievedDifficulty.Mania;
		public static bool AchievedMegaMania => PlayerPrefs.GetInt(WalkthroughPrefsKey, 0) >= (int)AchievedDifficulty.SuperMania;


		/// <summary>
		/// Two session difficulty steps map to one level: difficulty 4 (the default) gives Normal,
		/// 9 gives VeryHard and 15 gives MegaMania.
		/// </summary>
		private AchievedDifficulty CurrentDifficulty => (AchievedDifficulty)(GameSessionConfiguration.difficulty / 2);

		/// <summary>
		/// Counts the five unlock flags, so the result ranges from 0 to TotalUnlockables.
		/// </summary>
		public static int TotalUnlockedContent => (AchievedMania ? 1: 0) + (AchievedSuperMania ? 1 : 0) + (AchievedMegaMania ? 1 : 0) + (AchievedNinpoKageBunshinMode ? 1 : 0) + (AchievedCustomMode ? 1 : 0);
		public static int TotalUnlockables => 5;

		public AchievementsService()
		{
			// Loaded once per instance. Later completions update both this cache and PlayerPrefs.
			achieved = ReadAllAchievedFromPlayerPrefs();

			// Both handlers are instance methods, so every constructed service receives triggers
			// until Close is called.
			AchievementTrigger.OnPlayEvent += OnAchievementTrigger;
			AchievementResetTrigger.OnPlayEvent += OnAchievementResetTrigger;
		}

		public void Close()
		{
			AchievementTrigger.OnPlayEvent -= OnAchievementTrigger;
			AchievementResetTrigger.OnPlayEvent -= OnAchievementResetTrigger;
		}

		public static AchievedDifficulty[] ReadAllAchievedFromPlayerPrefs()
		{
			int count = AchievementsCount;
			var achievements = new AchievedDifficulty[count];
			for (int i = 0; i < count; i++)
			{
				achievements[i] = (AchievedDifficulty)PlayerPrefs.GetInt(PlayerPrefsPrefix + i.ToString(), (int)AchievedDifficulty.NotAchieved);
			}
			return achievements;
		}

		private AchievedDifficulty[] achieved;

		/// <summary>
		/// Slots are looked up by the Achievement integer, so their order is what ties a progress
		/// rule to an achievement. Counter targets are fixed when the service is constructed, using
		/// the difficulty at that moment; e.g. slot 10 (Handshake) needs 10 triggers and slot 26
		/// (CrowdControl) needs 5, whatever the difficulty.
		/// </summary>
		private AchievementProgress[] allAchievements =
		{
			new AchievementProgress(), // Walkthrough
			new AchievementProgress(), // Everybody In
			new AchievementProgress(), // LookoutBelow
			new UnresetableAchievementProgress(), // TooDeep
			new CounterAchievementProgress(1),
			new AchievementProgress(), // HaraKiri
			new CounterAchievementProgress(10),
			new CounterAchievementProgress(2),
			new AchievementProgress(), // Home Run
			new AchievementProgress(), // Hand Grenade
			new CounterAchievementProgress(10, false),
			new AchievementProgress(), // Plumber Bros
			new AchievementProgress(), // Talk
			new AchievementProgress(), // Catch this
			new CounterAchievementProgress(20),
			new CounterAchievementProgress(1),
			new AchievementProgress(), // Backward Hit
			new AchievementProgress(), // Upper Ground
			new AchievementProgress(), // No Struggle
			new AchievementProgress(), // Get da Turkey
			new AchievementProgress(), // Moonwalker
			new AchievementProgress(), // 1CC Max
			new AchievementProgress(), // 1CC Axel
			new AchievementProgress(), // 1CC Blaze
			new AchievementProgress(), // 1CC Skate
			new AchievementProgress(), // UpSetVelits
			new CounterAchievementProgress(5, false),
			new AchievementProgress(), // Combo
			new AchievementProgress(), // Jet Lag
			new AchievementProgress(), // Coop
		};

		public void OnAchievementTrigger(Achievement achievementId, int value)
		{
			int achievementIndex = (int)achievementId;
			var currentDifficulty = CurrentDifficulty;
			// If the achievement is already earned at this difficulty or higher, the trigger is
			// ignored, so counters don't advance and nothing is announced twice.
			if (achieved[achievementIndex] >= currentDifficulty)
			{
				return;
			}

			if (!allAchievements[achievementIndex].Check())
			{
				return;
			}

			achieved[achievementIndex] = currentDifficulty;
			OnAchievementEvent?.Invoke(AchievementsDescription[achievementIndex]);
			// The unlock checks read PlayerPrefs before the SetInt at the end of this method, so
			// they see the previously saved level and announce an unlock only the first time it is
			// reached. Writing first would suppress every unlock message.
			if (achievementId == Achievement.Walkthrough)
			{
				if (currentDifficulty >= AchievedDifficulty.Normal && !AchievedCustomMode)
					OnAchievementEvent?.Invoke("Custom Mode Unlocked");
				if (currentDifficulty >= AchievedDifficulty.VeryHard && !AchievedMania)
					OnAchievementEvent?.Invoke("Mania Unlocked");
				if (currentDifficulty >= AchievedDifficulty.Mania && !AchievedSuperMania)
					OnAchievementEvent?.Invoke("Mania Plus Unlocked");
				if (currentDifficulty >= AchievedDifficulty.SuperMania && !AchievedMegaMania)
					OnAchievementEvent?.Invoke("MegaMania Unlocked");
			}
			else if (achievementId == Achievement.CrowdControl && currentDifficulty >= AchievedDifficulty.Normal && !AchievedNinpoKageBunshinMode)
				OnAchievementEvent?.Invoke("Ninpo Mode Unlocked");

			// A lower level is never written over a higher one, because of the early return at the
			// top.
			PlayerPrefs.SetInt(PlayerPrefsPrefix + achievementIndex.ToString(), (int)currentDifficulty);
		}

		public void OnAchievementResetTrigger(Achievement achievementId, int value)
		{
			int achievementIndex = (int)achievementId;
			var currentDifficulty = CurrentDifficulty;
			// Resets are skipped once the achievement is earned at this difficulty, matching the
			// guard in OnAchievementTrigger.
			if (achieved[achievementIndex] >= currentDifficulty)
			{
				return;
			}

			allAchievements[achievementIndex].Reset();
		}
	}
}
