/*
 * Plays the two big-letter banners shown between stages: the stage start card and the stage clear
 * card. The stage clear card also includes three bonus rows. ShowStageStart and ShowStageClear
 * each stop any running routine before starting their coroutine, so only one sequence runs at a
 * time. Both sequences drive the shared BigLettersEffectView, the fade canvases and the music
 * singleton. Stage clear then slides the bonus rows in and counts each down while adding its total
 * to the caller's score and lives arrays. The callback passed in runs at the end of each sequence,
 * after the screen has been reset or faded.
 */
using System;
using System.Collections;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Menu;

/// <summary>
/// Singleton view that Awake publishes through Instance; the most recently awoken component wins.
/// </summary>
[RequireComponent(typeof(BigLettersEffectView))]
public class BetweenStagesBehavior : MonoBehaviour
{
	[SerializeField]
	private StageClearScoreUIBehaviour leftText;

	[SerializeField]
	private StageClearScoreUIBehaviour rightText;

	private BigLettersEffectView bigLetters;

	private RomHudBehaviour hud;

	/// <summary>
	/// Codes passed to AnimateText, paired by index with the thirteen-entry position arrays below.
	/// Element 6 is overwritten before each use, so this shared static array keeps the last stage's
	/// value between calls.
	/// </summary>
	private static int[] StageStartText_8FE0 = new int[] { 102, 104, 66, 78, 74, 0, 62, 0, 102, 104, 66, 100, 104 };

	private static int[] StageClearText_902E = new int[] { 102, 104, 66, 78, 74, 0, 62, 0, 70, 88, 74, 66, 100 };

	/// <summary>
	/// The first five entries start at x 384 and the last five at -80, so they travel left and
	/// right respectively onto their final columns.
	/// </summary>
	private static IntVector2Model[] StageStartInitialPositions_8FE0 = new IntVector2Model[]
	{
		new IntVector2Model(384, 80),
		new IntVector2Model(384, 80),
		new IntVector2Model(384, 80),
		new IntVector2Model(384, 80),
		new IntVector2Model(384, 80),
		IntVector2Model.zero,
		new IntVector2Model(160, 0),
		IntVector2Model.zero,
		new IntVector2Model(-80, 80),
		new IntVector2Model(-80, 80),
		new IntVector2Model(-80, 80),
		new IntVector2Model(-80, 80),
		new IntVector2Model(-80, 80)
	};

	private static IntVector2Model[] StageClearInitialPositions_902E = new IntVector2Model[]
	{
		new IntVector2Model(-48, 128),
		new IntVector2Model(-32, 64),
		new IntVector2Model(-16, 224),
		new IntVector2Model(96, 0),
		new IntVector2Model(128, 224),
		IntVector2Model.zero,
		new IntVector2Model(160, 0),
		IntVector2Model.zero,
		new IntVector2Model(192, 224),
		new IntVector2Model(224, 0),
		new IntVector2Model(320, 224),
		new IntVector2Model(336, 64),
		new IntVector2Model(352, 128)
	};

	/// <summary>
	/// Columns 16 apart on one row. Slots 5 and 7 are zero here, in both start arrays and in both
	/// text arrays, leaving gaps around slot 6.
	/// </summary>
	private static IntVector2Model[] StageFinalPositions = new IntVector2Model[]
	{
		new IntVector2Model(56, 80),
		new IntVector2Model(72, 80),
		new IntVector2Model(88, 80),
		new IntVector2Model(104, 80),
		new IntVector2Model(120, 80),
		IntVector2Model.zero,
		new IntVector2Model(152, 80),
		IntVector2Model.zero,
		new IntVector2Model(184, 80),
		new IntVector2Model(200, 80),
		new IntVector2Model(216, 80),
		new IntVector2Model(232, 80),
		new IntVector2Model(248, 80)
	};

	private const int ScoreRowY = 15;

	private const int TimeRowY = 13;

	private const int LevelRowY = 11;

	private const float TextOffset = 3f;

	private const int TextAssemblingFramesCount = 30;

	/// <summary>
	/// 1 when the session has improvements enabled, otherwise 0; it shifts every bonus column right
	/// by one.
	/// </summary>
	private static int ExtraOffset
	{
		get
		{
			if (!GameSessionConfiguration.data.hasImprovements)
			{
				return 0;
			}
			return 1;
		}
	}

	/// <summary>
	/// Column where bonus numbers are drawn: 20, or 21 with improvements.
	/// </summary>
	private static int NumberPositionX => 20 + ExtraOffset;

	public static BetweenStagesBehavior Instance { get; private set; }

	public FadeCanvasBehaviour WorldFader { get; private set; }

	/// <summary>
	/// Looks the HUD up lazily under the main camera's parent and caches it. While none is found it
	/// stays null and is searched again on each access, so callers use ?. on it.
	/// </summary>
	private RomHudBehaviour Hud
	{
		get
		{
			if (hud == null)
			{
				hud = Camera.main.transform.parent.GetComponentInChildren<RomHudBehaviour>();
			}
			return hud;
		}
	}

	/// <summary>
	/// Starts with both score rows hidden and the letters disabled; HasClearInformation reads
	/// exactly these flags.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		bigLetters = GetComponent<BigLettersEffectView>();
		WorldFader = GetComponentInChildren<FadeCanvasBehaviour>();
		((Component)leftText).gameObject.SetActive(false);
		((Component)rightText).gameObject.SetActive(false);
		((Behaviour)bigLetters).enabled = false;
	}

	private void OnEnable()
	{
		// Plays the stage start card automatically when the session is initialized but not yet in
		// game. The callback sets IsGameRunning, which also satisfies the wait at the end of
		// StageStartEnumerator, so the fade-in follows at once.
		if (!(GameSessionBehavior.Instance == null) && GameSessionBehavior.Instance.IsInitialized && GameSessionBehavior.Instance.GameStateReadonly.sceneState != SceneState.InGame)
		{
			ShowStageStart(ContentPacks.OriginalPackHash, GameSessionConfiguration.levelSelect, GameSessionConfiguration.sceneSelect, delegate
			{
				GameSessionBehavior.Instance.IsGameRunning = true;
			});
		}
	}

	public void ShowStageStart(int pack, int stageId, int sceneId, Action onAnimationEndAction)
	{
		FadeCanvasLocator.Canvas.Reset(0f);
		WorldFader.Reset(1f);
		Hud?.SetHUDVisible(visible: false);
		// Also clears any stage clear rows still on screen before the new sequence begins.
		StopAndClearRoutines();
		StartCoroutine(StageStartEnumerator(pack, stageId, sceneId, onAnimationEndAction));
	}

	private IEnumerator StageStartEnumerator(int pack, int stageId, int sceneId, Action onAnimationEndAction)
	{
		MusicBehaviour.Instance.PlayAsync(ContentPacks.GetMusic(pack, stageId, sceneId));
		yield return null;
		// Example: stageId 0 writes 34, stageId 3 writes 40.
		StageStartText_8FE0[6] = 34 + stageId * 2;
		yield return bigLetters.AnimateText(StageStartText_8FE0, StageStartInitialPositions_8FE0, StageFinalPositions);
		// Preloading is timed so the card stays up at least one second after it assembles. If
		// preloading takes 0.3 s, num is 0.7 and the routine waits 0.7 s; if it takes 1.2 s, num
		// is negative and there is no wait.
		float beforePreloadTime = Time.time;
		PreloadBackgrounds(pack, stageId, sceneId);
		yield return null;
		float num = 1f - (Time.time - beforePreloadTime);
		if (num > 0f)
		{
			yield return new WaitForSeconds(num);
		}
		yield return bigLetters.ReverseAnimation();
		Hud?.SetHUDVisible(visible: true);
		((Behaviour)bigLetters).enabled = false;
		WorldFader.Reset(1f);
		FadeCanvasLocator.Canvas.Reset(1f);
		// The HUD and both faders are reset before the callback runs, so the callback sees a
		// finished card.
		onAnimationEndAction();
		yield return new WaitUntil(() => GameSessionBehavior.Instance.IsGameRunning);
		WorldFader.FadeIn();
		FadeCanvasLocator.Canvas.FadeIn();
	}

	/// <summary>
	/// Loads scrolling backgrounds from sceneId onward. It stops before the first scene with no
	/// background, or after loading the first scene that has an exit code. Example: with scenes 1
	/// and 2 having backgrounds and scene 2 having an exit code, sceneId 1 loads scenes 1 and 2
	/// only.
	/// </summary>
	private void PreloadBackgrounds(int pack, int levelId, int sceneId)
	{
		LevelData levelData = ContentPacks.Get(pack).Levels[levelId];
		for (int i = sceneId; i < levelData.Scenes.Length; i++)
		{
			SceneData sceneData = levelData.Scenes[i];
			if (sceneData.ScrollableBackground == null)
			{
				break;
			}
			sceneData.ScrollableBackground.Load();
			if (sceneData.HasExitCode)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Unlike ShowStageStart, this leaves the world fader and HUD as they are; the world fades out
	/// partway through the sequence instead.
	/// </summary>
	public void ShowStageClear(int stageId, int stageScore, int timeScore, int difficultyScore, Action onAnimationEndAction, int[] playersPreviousScore, int[] playersPreviousLives)
	{
		FadeCanvasLocator.Canvas.Reset(0f);
		StopAndClearRoutines();
		StartCoroutine(StageClearEnumerator(stageId, stageScore, timeScore, difficultyScore, onAnimationEndAction, playersPreviousScore, playersPreviousLives));
	}

	private IEnumerator StageClearEnumerator(int stageId, int stageScore, int timeScore, int difficultyScore, Action onAnimationEndAction, int[] playersPreviousScore, int[] playersPreviousLives)
	{
		ContentPack pack = ContentPacks.Get(ContentPacks.OriginalPackHash);
		// The clear jingle always comes from the original pack and plays once.
		MusicBehaviour.Instance.PlayAsync(pack.GetMusic("M11"), loop: false);
		yield return null;
		StageClearText_902E[6] = 34 + stageId * 2;
		yield return bigLetters.AnimateText(StageClearText_902E, StageClearInitialPositions_902E, StageFinalPositions);
		WorldFader.FadeOut();
		yield return new WaitForSeconds(1f);
		// Lifts the banner to make room for the bonus rows drawn next.
		yield return bigLetters.MoveGlobalPositionY(16);
		SetupLeftAndRightText(stageScore, timeScore, difficultyScore);
		yield return MoveClearScoreTextInEnumerator();
		yield return CountDownAllScoresEnumerator(stageScore, timeScore, difficultyScore, playersPreviousScore, playersPreviousLives);
		yield return new WaitForSeconds(3f);
		// Clearing happens inside the fade-out callback so the rows stay visible until the screen
		// is fully covered.
		FadeCanvasLocator.Canvas.FadeOut(delegate
		{
			ClearStageClearInformation();
			onAnimationEndAction();
		});
	}

	public void StopAndClearRoutines()
	{
		ClearStageClearInformation();
		StopAllCoroutines();
	}

	private IEnumerator CountDownAllScoresEnumerator(int stageScore, int timeScore, int difficultyScore, int[] playersPreviousScore, int[] playersPreviousLives)
	{
		// Rows count down one after another; row heights 15, 13 and 11 match the ones drawn in
		// SetupLeftAndRightText.
		yield return CountDownScore(leftText, stageScore, 15, playersPreviousScore, playersPreviousLives);
		yield return CountDownScore(rightText, timeScore, 13, playersPreviousScore, playersPreviousLives);
		yield return CountDownScore(leftText, difficultyScore, 11, playersPreviousScore, playersPreviousLives);
	}

	private IEnumerator CountDownScore(StageClearScoreUIBehaviour text, int score, int y, int[] playersPreviousScore, int[] playersPreviousLives)
	{
		// Starts skipped when time is sped up; a skip input sets the flag mid-count through
		// SkippableUI.
		bool skip = Time.timeScale > 1f;
		SkippableUI skippable = new SkippableUI(delegate
		{
			skip = true;
		});
		// The full original score is kept, so a skipped count still awards the whole bonus.
		int totalIncrement = score;
		while (score > 0 && !skip)
		{
			// Counts down 100 per frame with a tick sound; 300 takes three frames (200, 100, 0).
			score -= 100;
			text.DrawNumberJustifiedRight(NumberPositionX, y, score, 6);
			AudioEffect.PlaySound("SE37");
			yield return null;
		}
		// Forces the final display to 0 whether the loop finished or was skipped.
		text.DrawNumberJustifiedRight(NumberPositionX, y, 0, 6);
		yield return null;
		AddFakeScoreToPlayers(totalIncrement, playersPreviousScore, playersPreviousLives);
		yield return null;
		// Releases the skip hook so later input doesn't reach this finished row.
		skippable.Cancel();
	}

	/// <summary>
	/// Updates the caller's arrays in place so each following row builds on the new totals. A
	/// negative previous score marks a player to skip. With hasNinpoKageBunshin only player 0 is
	/// handled. Extra lives come from comparing old and new score, for example 1000 to 6000 with an
	/// increment of 5000. An extra-life sound and lives effect play only when that count is
	/// positive.
	/// </summary>
	private void AddFakeScoreToPlayers(int scoreIncrement, int[] playersPreviousScore, int[] playersPreviousLives)
	{
		for (int i = 0; i < Players.Count && (!GameSessionConfiguration.data.hasNinpoKageBunshin || i <= 0); i++)
		{
			int num = playersPreviousScore[i];
			if (num < 0)
			{
				continue;
			}
			int num2 = num + scoreIncrement;
			int extraLivesFromScoreUpdate = Sor2NewEra.Gameplay.CharacterController.GetExtraLivesFromScoreUpdate(num, num2);
			playersPreviousScore[i] = num2;
			playersPreviousLives[i] += extraLivesFromScoreUpdate;
			new HudScoreEffect(i, num2).SchedulePlay();
			if (extraLivesFromScoreUpdate > 0)
			{
				AudioEffect.PlaySound("SE8", false, null, null, AudioEffect.Channel.prioritary);
				new HudLivesEffect(i, playersPreviousLives[i]).SchedulePlay();
			}
		}
	}

	/// <summary>
	/// True while the bonus rows are shown or the big letters are running. Only the left row is
	/// checked, since both rows are shown and hidden together.
	/// </summary>
	public bool HasClearInformation
	{
		get
		{
			if (!((Component)leftText).gameObject.activeSelf)
			{
				return ((Behaviour)bigLetters).enabled;
			}
			return true;
		}
	}

	private void ClearStageClearInformation()
	{
		leftText.Clear();
		rightText.Clear();
		((Component)leftText).gameObject.SetActive(false);
		((Component)rightText).gameObject.SetActive(false);
		((Behaviour)bigLetters).enabled = false;
	}

	/// <summary>
	/// Labels are placed so their zero placeholder starts at NumberPositionX. For example, "CLEAR
	/// BONUS " is 12 characters from column 8, reaching column 20; "TIME BONUS " is 11 characters
	/// from column 9, also reaching 20. The real numbers then overwrite the zeros. The rows start 3
	/// units off to each side so they can slide in.
	/// </summary>
	private void SetupLeftAndRightText(int stageScore, int timeScore, int difficultyScore)
	{
		((Component)leftText).gameObject.SetActive(true);
		((Component)rightText).gameObject.SetActive(true);
		leftText.DrawText(8 + ExtraOffset, 15f, "CLEAR BONUS 000000 PTS");
		rightText.DrawText(9 + ExtraOffset, 13f, "TIME BONUS 000000 PTS");
		leftText.DrawText(8 + ExtraOffset, 11f, "LEVEL BONUS 000000 PTS");
		leftText.DrawNumberJustifiedRight(NumberPositionX, 15, stageScore, 6);
		rightText.DrawNumberJustifiedRight(NumberPositionX, 13, timeScore, 6);
		leftText.DrawNumberJustifiedRight(NumberPositionX, 11, difficultyScore, 6);
		((Component)leftText).transform.localPosition = new Vector3(-3f, 0f, 0f);
		((Component)rightText).transform.localPosition = new Vector3(3f, 0f, 0f);
	}

	/// <summary>
	/// Each step moves a row one eighth of its remaining distance to 0. From -3 it goes to -2.625,
	/// then about -2.297, and after 30 steps it is about -0.055. It is then snapped to zero.
	/// </summary>
	private IEnumerator MoveClearScoreTextInEnumerator()
	{
		for (int frame = 0; frame < 30; frame++)
		{
			float positionX = ((Component)leftText).transform.localPosition.x;
			positionX += -1f * positionX / 8f;
			((Component)leftText).transform.localPosition = new Vector3(positionX, 0f, 0f);
			positionX = ((Component)rightText).transform.localPosition.x;
			positionX += -1f * positionX / 8f;
			((Component)rightText).transform.localPosition = new Vector3(positionX, 0f, 0f);
			yield return new WaitForSeconds(Time.fixedDeltaTime);
		}
		((Component)leftText).transform.localPosition = Vector3.zero;
		((Component)rightText).transform.localPosition = Vector3.zero;
		yield return null;
	}
}
