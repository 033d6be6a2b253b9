/*
 * Builds a custom game setup menu from the locally stored custom game data, lets the user change
 * each value, and writes all of them back when BACK is chosen. Every entry uses OnBackSelected as
 * its callback, so it may be called for any entry but acts only on the last one. Values are kept
 * by position, so each text array must stay in the order of the flag or enum it maps to.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomCustomGameModeUIBehaviour : RomGenericMenuUIBehaviour
    {
        private MenuOption[] options;

        [SerializeField]
        private GameObject nextState;

        protected override IntVector2Model OptionsTextOffset
        {
            get
            {
                return new(6, 4);
            }
        }

        protected override MenuOption[] Options
        {
            get
            {
                return options;
            }
        }

        private void Awake()
        {
            // Each entry starts at the stored value: false/true become 0/1 and enums are used as
            // integers, so an enemiesHealth of 1 selects STANDARD.
            ref var customGameData = ref GameSessionData.LocalCustomGameData;

            var optionsList = new System.Collections.Generic.List<MenuOption>
            {
                new MenuStringOption("WIDESCREEN            ", new[]{ "NO", "YES" }, OnBackSelected, null, customGameData.hasWideScreen ? 1 : 0),
                new MenuStringOption("GENERAL IMPROVEMENTS  ", new[]{ "NO", "YES" }, OnBackSelected, null, customGameData.hasImprovements ? 1 : 0),
                new MenuStringOption("ENEMIES HEALTH        ", new[]{ "VERY LOW", "STANDARD", "VERY HIGH" }, OnBackSelected, null, (int)customGameData.enemiesHealth),
                new MenuStringOption ("HITSTOP BUFFER FIX    ", new[]{ "NO", "EXCEPT GRANDUPPER", "YES TO ALL" }, OnBackSelected, null, (int)customGameData.bufferGlitchFixMode),
                new MenuStringOption("KEEP DIRECTION ON HIT ", new[] { "NO", "YES" }, OnBackSelected, null, customGameData.keepDirectionOnHit ? 1 : 0),
                new MenuStringOption("ENEMY FACTIONS        ", new[] { "NO", "YES" }, OnBackSelected, null, customGameData.hasEnemiesHittingEachOther ? 1 : 0),
                new MenuStringOption("RANDOMIZER            ", new[] { "NO", "ON KNOCK OUT", "SWAPS 1", "SWAPS 2", "SWAPS 3", "SWAPS 4", "SWAPS 5", "SWAPS 6", "SWAPS 7", "SWAPS 8", "SWAPS 9" }, OnBackSelected, null, (int)customGameData.enemiesRandomizerMode),
                new MenuStringOption("NINPO KAGE BUNSHIN    ", new[] { "NO", "YES" }, OnBackSelected, null, customGameData.hasNinpoKageBunshin ? 1 : 0),
                new MenuOption("BACK", OnBackSelected),
            };

            // Without the achievement, the NINPO KAGE BUNSHIN entry (second to last) is removed,
            // which leaves BACK at index 7.
            if (!AchievementsService.AchievedNinpoKageBunshinMode)
            {
                optionsList.RemoveAt(optionsList.Count - 2);
            }

            options = optionsList.ToArray();

            OnAwakeSetup();
        }

        private bool OnBackSelected(int optionId, bool _)
        {
            // Returns false unless BACK, the last entry, is selected.
            if (SelectedOption != options.Length - 1)
            {
                return false;
            }

            // Written through a reference, so the changes land in GameSessionData's stored copy
            // before it is saved.
            ref var customGameData = ref GameSessionData.LocalCustomGameData;

            customGameData.hasWideScreen = options[0].option == 1;
            customGameData.hasImprovements = options[1].option == 1;
            // Option indices are cast straight to the enums, so index 2 of ENEMIES HEALTH becomes
            // EnemiesHealth value 2.
            customGameData.enemiesHealth = (GameSessionData.EnemiesHealth)options[2].option;
            customGameData.bufferGlitchFixMode = (GameSessionData.BufferGlitchFixMode)options[3].option;
            customGameData.keepDirectionOnHit = options[4].option == 1;
            customGameData.hasEnemiesHittingEachOther = options[5].option == 1;
            customGameData.enemiesRandomizerMode = (GameSessionData.RandomizerMode)options[6].option;
            // The && short-circuits, so options[7], which is BACK when the Ninpo entry was
            // removed, is read only when the achievement is present.
            customGameData.hasNinpoKageBunshin = AchievementsService.AchievedNinpoKageBunshinMode && options[7].option == 1;

            GameSessionData.SaveLocalCustomGameData();

            PlaySound("SE24");

            // The switch to nextState runs only once ExitScreen calls back.
            ExitScreen(() =>
            {
                gameObject.SetActive(false);

                nextState.SetActive(true);
            });

            return true;
        }

        private void OnEnable()
        {
            OnEnableSetup();
        }

        private void Update()
        {
            OnUpdate();
        }
    }
}
