/*
 * Debug fields for choosing the starting stage and scene. OnEnable shows the stored zero-based
 * selections as one-based text, and each edit handler parses the typed number back into
 * GameSessionConfiguration. Text that doesn't parse leaves the stored value unchanged.
 */
using System;
using Sor2NewEra.Gameplay;
using TMPro;
using UnityEngine;

namespace Sor2NewEra.Menu
{
    public class DebugBehaviour : MonoBehaviour
    {
        [SerializeField] private TMP_InputField stageInputField;
        [SerializeField] private TMP_InputField sceneInputField;

        private void OnEnable()
        {
            stageInputField.text = (GameSessionConfiguration.levelSelect + 1).ToString();
            sceneInputField.text = (GameSessionConfiguration.sceneSelect + 1).ToString();
        }

        public void OnStageChanged(string stageString)
        {
            int parsedScene;
            // Input is one-based; the stored index is clamped to be at least 0 and at most the
            // last level's index.
            if (int.TryParse(stageString, out parsedScene))
                GameSessionConfiguration.levelSelect = Math.Min(Math.Max(parsedScene - 1, 0), ContentPacks.Original.Levels.Length - 1);
        }

        public void OnSceneChanged(string sceneString)
        {
            int parsedScene;
            // Only the lower bound applies here: "0" and "1" both store 0, and "5" stores 4
            // whatever the stage holds.
            if (int.TryParse(sceneString, out parsedScene))
                GameSessionConfiguration.sceneSelect = Math.Max(parsedScene - 1, 0);
        }
    }
}
