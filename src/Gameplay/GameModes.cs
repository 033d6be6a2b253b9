/*
 * Maps a GameMode to its session settings. Classic, Anniversary and NinpoKageBunshin have fixed
 * presets on the original content pack, and every other mode falls back to the locally saved
 * custom settings. GameSessionData is a struct, so each call returns a copy, and callers that
 * change the result don't alter the presets.
 */
namespace Sor2NewEra.Gameplay
{
	public static class GameModes
	{
		private static readonly GameSessionData classic = new GameSessionData
		{
			gamePackHash = ContentPacks.OriginalPackHash,
			hasWideScreen = false,
			hasImprovements = false,
			bufferGlitchFixMode = GameSessionData.BufferGlitchFixMode.NoFix,
			enemiesHealth = GameSessionData.EnemiesHealth.Standard,
			hasEnemiesHittingEachOther = false,
			keepDirectionOnHit = false,
			hasNinpoKageBunshin = false
		};

		private static readonly GameSessionData anniversary = new GameSessionData
		{
			gamePackHash = ContentPacks.OriginalPackHash,
			hasWideScreen = true,
			hasImprovements = true,
			bufferGlitchFixMode = GameSessionData.BufferGlitchFixMode.AllButGroundUpper,
			enemiesHealth = GameSessionData.EnemiesHealth.Standard,
			hasEnemiesHittingEachOther = false,
			keepDirectionOnHit = false,
			hasNinpoKageBunshin = false
		};

		/// <summary>
		/// This is the only preset with hasNinpoKageBunshin set, which makes
		/// GameSessionConfiguration.HasFriendlyDamage false. It is also the only one with enemies
		/// at VeryHigh health.
		/// </summary>
		private static readonly GameSessionData ninpoKageBunshin = new GameSessionData
		{
			gamePackHash = ContentPacks.OriginalPackHash,
			hasWideScreen = true,
			hasImprovements = true,
			bufferGlitchFixMode = GameSessionData.BufferGlitchFixMode.All,
			enemiesHealth = GameSessionData.EnemiesHealth.VeryHigh,
			hasEnemiesHittingEachOther = false,
			keepDirectionOnHit = false,
			hasNinpoKageBunshin = true
		};

		public static GameSessionData GetGameSessionDataForGameMode(GameMode gameMode)
		{
			switch (gameMode)
			{
				case GameMode.Classic:
					return classic;
				case GameMode.Anniversary:
					return anniversary;
				case GameMode.NinpoKageBunshin:
					return ninpoKageBunshin;
				default:
					return GameSessionData.LocalCustomGameData;
			}
		}
	}
}
