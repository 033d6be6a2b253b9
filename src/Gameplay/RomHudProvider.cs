/*
 * Builds the original-style HUD. The constructor decodes the HUD artwork from the ROM stream once
 * into hudTexture, and SetupHud creates a UI-layer GameObject whose RomHudBehaviour gets that
 * texture. The explicit interface member simply forwards to SetupHud.
 */
using Sor2NewEra.Realm;
using Sor2NewEra.RomExtract;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomHudProvider : IHudProvider
    {
        public Texture2D hudTexture;

        public RomHudProvider(BinaryReaderBigEndian reader)
        {
            var stream = reader.BaseStream;
            // Read hud artwork, palettes variations (14 lines) 
            hudTexture = RomScrollableBackground.ReadArt(stream, 0x032000, 0x15E0);
        }

        public void SetupHud(Transform root, in GameModel game)
        {
            var go = new GameObject("Hud (original)");
            go.transform.localPosition = new Vector3(0.02f, 0, 0); // Separate "GameUI" from "NameDisplay"
            go.layer = UnityLayers.UI;
            var hud = go.AddComponent<RomHudBehaviour>();
            hud.Setup(root, in game, hudTexture);
        }

        void IHudProvider.SetupHud(Transform root, in GameModel game) =>
            SetupHud(root, in game);
    }
}
