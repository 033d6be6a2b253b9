/*
 * Shows the achievements screen. On Awake it draws the stored achievements, each with the
 * difficulty it was reached on, and a summary line onto the HUD tilemap prepared by Setup. On each
 * enable the screen fades in and, 0.1 seconds later, creates a SkippableUI. That SkippableUI's
 * callback fades music and picture out, then hides this object and shows mainMenuObject. It is
 * cancelled on disable and destroy, and a new one is created on the next enable.
 */
using System.Collections;
using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.RomExtract;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
    public class RomAchievementsUIBehaviour : RomUIBehaviour
    {
        [SerializeField]
        private GameObject mainMenuObject;

        /// <summary>
        /// Stays null until EnableSkipEnumerator has waited its 0.1 seconds, which the
        /// null-conditional calls in OnDisable and OnDestroy allow for.
        /// </summary>
        private SkippableUI skippable;

        void Awake()
        {
            // PopulateAchievements runs only here, so the list shows the stored state at first
            // wake and is not redrawn on later enables.
            Setup(transform, in (ContentPacks.Original.hudProvider as RomHudProvider).hudTexture);

            PopulateAchievements();
        }

        void OnEnable()
        {
            FadeCanvasLocator.Canvas.FadeIn(null, 2f);
            StartCoroutine(EnableSkipEnumerator());
        }

        private IEnumerator EnableSkipEnumerator()
        {
            // Scaled game time, so the skip handler does not exist during the first 0.1 seconds
            // after each enable.
            yield return new WaitForSeconds(0.1f);

            skippable = new SkippableUI(FadeToMainMenu);
        }

        /// <summary>
        /// Draws at most 40 entries, 20 rows in each of two columns, and counts the achieved ones
        /// while tracking the lowest difficulty among them. lowestDifficulty starts at Mania and
        /// only moves down, so the reported tier never goes above Mania.
        /// </summary>
        private void PopulateAchievements()
        {
            var readHighestAchievements = AchievementsService.ReadAllAchievedFromPlayerPrefs();
            var lowestDifficulty = AchievementsService.AchievedDifficulty.Mania;
            int totalAchieved = 0;

            var achievementIndex = -1;
            for (int i = 0; i < 2 && achievementIndex < readHighestAchievements.Length; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    // Pre-increment keeps achievementIndex equal to the entry being drawn, so
                    // column i, row j shows entry i*20+j; column 1, row 3 is entry 23.
                    if (++achievementIndex >= readHighestAchievements.Length)
                        break;

                    var current = readHighestAchievements[achievementIndex];

                    DrawAchievement(i, j, achievementIndex, current);

                    if (current != AchievementsService.AchievedDifficulty.NotAchieved)
                    {
                        totalAchieved++;

                        if (current < lowestDifficulty)
                            lowestDifficulty = current;
                    }
                }
            }

            // With nothing achieved, the summary names VeryEasy instead of the initial Mania.
            if (totalAchieved == 0)
            {
                lowestDifficulty = AchievementsService.AchievedDifficulty.VeryEasy;
            }
            else if (totalAchieved == readHighestAchievements.Length)
            {
                // When every entry is achieved but some only on a low tier, the summary is
                // recounted over entries above that tier. For example, 40 achieved with 5 on the
                // lowest tier gives a count of 35 and the smallest tier among those 35, again
                // capped at Mania. If no entry is higher, the first result stays.
                if (lowestDifficulty != AchievementsService.AchievedDifficulty.Mania)
                {
                    var currentLowestDifficulty = AchievementsService.AchievedDifficulty.Mania;
                    var currentTotalAchieved = 0;
                    achievementIndex = 0;

                    while (achievementIndex < readHighestAchievements.Length)
                    {
                        var current = readHighestAchievements[achievementIndex++];
                        if (current > lowestDifficulty)
                        {
                            currentTotalAchieved++;

                            if (current < currentLowestDifficulty)
                                currentLowestDifficulty = current;
                        }
                    }
                    if (currentTotalAchieved > 0)
                    {
                        lowestDifficulty = currentLowestDifficulty;
                        totalAchieved = currentTotalAchieved;
                    }
                }
            }

            DrawTotalAchieved(totalAchieved, lowestDifficulty);
        }

        private void DrawAchievement(int column, int line, int achievementId, AchievementsService.AchievedDifficulty achievedDifficulty)
        {
            const int baseOffsetX = -4;
            const int baseOffsetY = 20;

            const int columnOffset = 26;
            const int lineOffsetY = 1;

            DrawText(baseOffsetX + column * columnOffset, baseOffsetY - line * lineOffsetY, AchievementsService.AchievementsDescription[achievementId]);
            DrawText(baseOffsetX + 14 + column * columnOffset, baseOffsetY - line * lineOffsetY, AchievedDifficultyToString(achievedDifficulty));
        }

        private void DrawTotalAchieved(int count, AchievementsService.AchievedDifficulty lowestAchievedDifficulty)
        {
            // The summary tier is shown by using its enum value as an index into
            // RomGuide.DifficultiesText.
            DrawText(1, 24, $"Anniversary achievements {count}/{AchievementsService.AchievementsCount} ({RomGuide.DifficultiesText[(int)lowestAchievedDifficulty]})");
            DrawText(10, 22, $"Content unlocked {AchievementsService.TotalUnlockedContent}/{AchievementsService.TotalUnlockables}");
        }

        private static string AchievedDifficultyToString(AchievementsService.AchievedDifficulty achievedDifficulty)
        {
            // NotAchieved gives an empty label, so the row shows only its description. Three tiers
            // get fixed short labels, and every other tier uses its DifficultiesText entry, all
            // behind an asterisk.
            return achievedDifficulty switch
            {
                AchievementsService.AchievedDifficulty.NotAchieved => "",
                AchievementsService.AchievedDifficulty.VeryEasy => "* V.Easy",
                AchievementsService.AchievedDifficulty.SuperMania => "* MANIA P",
                AchievementsService.AchievedDifficulty.MegaMania => "* MEGA M",
                _ => "* " + RomGuide.DifficultiesText[(int)achievedDifficulty],
            };
        }

        void OnDisable()
        {
            skippable?.Cancel();
        }

        void OnDestroy()
        {
            skippable?.Cancel();
        }

        private void FadeToMainMenu()
        {
            // Menu input is switched off before the fade-out; the object swap happens only in the
            // fade-out callback.
            Menu.GlobalInput.IsActive = false;
            MusicBehaviour.Instance.FadeOut(1.0f);

            FadeCanvasLocator.Canvas.FadeOut(() =>
            {
                gameObject.SetActive(false);
                mainMenuObject.SetActive(true);
            }, fadeTimeMultiplier: 1.75f);
        }
    }
}
