/*
 * Drives the boot scene in a temporary game folder and answers the ROM file dialog by swapping in
 * a StringReader on standard input. Each test boots, picks a path and clicks buttons, then reads
 * what the screen shows through Shown and what was logged. Dispose puts the console reader back
 * before the base class resets the engine and deletes the folder. The theory skips the scenes and
 * runs the integrity checker directly on a synthetic ROM with one byte changed.
 */
using System;
using System.IO;
using Sor2NewEra.Menu;
using Sor2NewEra.RomExtract;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// Loading a ROM through the boot scene as the start builds it. The two encrypted data assets
    /// are absent here, so an extraction must end in the error shown, not in a crash or a stuck loading screen.
    /// </summary>
    public class RomLoadingTests : TempGameFolder
    {
        /// <summary>
        /// Captured once when the class loads, so Dispose can restore it after Pick has replaced
        /// it.
        /// </summary>
        private static readonly TextReader ConsoleIn = Console.In;

        public override void Dispose()
        {
            Console.SetIn(ConsoleIn);
            base.Dispose();
        }

        [Fact]
        public void MissingSavedFileShortFileAndProceedEndInTheErrorsShown()
        {
            string missing = Path.Combine(Folder, "missing.bin");
            string shortFile = Path.Combine(Folder, "short.bin");
            // 1024 zero bytes fail five checks at once, as the expected error list below shows.
            File.WriteAllBytes(shortFile, new byte[1024]);
            // The saved path names a file that is never written, so the first load attempt at boot
            // fails.
            PlayerPrefs.SetString(LoadingBehaviour.RomPathPrefsKey, missing);

            Boot();
            Assert.Contains("Unable to load ROM data from '" + missing + "'", Shown("Error text"));

            Pick(shortFile);
            Assert.Equal("FileSizeIsNot2MB, DoesntContainSOR2Header, ChechsumIsIncorrect, RomSizeIsIncorrect, RomSizeIsInconsistent", Shown("Errors"));
            // By now the key is gone: neither the missing path nor the failing pick stays saved.
            Assert.False(PlayerPrefs.HasKey(LoadingBehaviour.RomPathPrefsKey));

            Click("Proceed anyway");
            TestPack.Frames(3);
            // Without the encrypted data assets, extraction throws; the exception is kept here and
            // its type name leads the shown errors.
            Assert.NotNull(RomContentPackSetup.exception);
            Assert.StartsWith(RomContentPackSetup.exception.GetType().FullName, Shown("Errors"));
            Assert.Null(GameObject.Find("Loading text"));
            Assert.Null(ContentPacks.Original);
            Assert.DoesNotContain("[scene] TitleScreen", Log.ToString());
        }

        [Fact]
        public void PassingFileIsSavedAndTriedAgainAtTheNextStartWhereProceedAndOpenRomStillWork()
        {
            // This image passes the integrity check, so its path is saved at once, yet extraction
            // still fails for want of the data assets.
            string rom = TestPack.WriteSyntheticRom();
            Boot();
            Pick(rom);
            Assert.Equal(rom, PlayerPrefs.GetString(LoadingBehaviour.RomPathPrefsKey));
            TestPack.Frames(3);
            Assert.NotNull(RomContentPackSetup.exception);
            Assert.NotNull(Shown("Errors"));

            // Resetting the engine and clearing the log and the exception acts as the next start,
            // which retries the saved path on its own.
            Engine.Reset();
            Log.GetStringBuilder().Clear();
            RomContentPackSetup.exception = null;
            SceneManager.LoadScene(0);
            Assert.True(TestPack.RunUntil(() => RomContentPackSetup.exception != null, 600));
            Assert.NotNull(GameObject.Find("Open ROM"));
            Assert.Contains("found at:\n\"" + rom + "\"", Log.ToString());

            // Proceed retries the path that was tried and shows the same error; Open ROM then picks as before.
            string error = Shown("Errors");
            Click("Proceed anyway");
            TestPack.Frames(3);
            Assert.Equal(error, Shown("Errors"));
            Assert.Null(GameObject.Find("Loading text"));
            Pick(rom);
            TestPack.Frames(3);
            Assert.Equal(rom, PlayerPrefs.GetString(LoadingBehaviour.RomPathPrefsKey));
            Assert.Equal(error, Shown("Errors"));
        }

        [Fact]
        public void ProceedWithThePackInPlaceRegistersLocalPacksAndGoesOnAtAKey()
        {
            // Register points GAME_DATA_DIR elsewhere, but the current directory is still Folder,
            // so this ./Data/ContentPacks/Local folder with one entity is the one found.
            Directory.CreateDirectory(Path.Combine("Data", "ContentPacks", "Local", "Entities", "Hero"));
            string shortFile = Path.Combine(Folder, "short.bin");
            File.WriteAllBytes(shortFile, new byte[1024]);
            TestPack.Register();

            Boot();
            Pick(shortFile);
            Click("Proceed anyway");
            TestPack.Frames(3);

            // With the original pack already registered, proceeding needs no extraction and
            // records no exception.
            Assert.Null(RomContentPackSetup.exception);
            Assert.Equal("Hero", ContentPacks.Get(ContentPacks.GetHash("Local")).entities[0].Name);
            TestPack.Press(Key.Enter);
            TestPack.Frames(120);
            Assert.Contains("[scene] TitleScreen", Log.ToString());
        }

        [Theory]
        [InlineData(-1, RomIntegrityChecker.RomIntegrityIssues.None)]
        [InlineData(RomGuide.RomHeaderAddress + 20, RomIntegrityChecker.RomIntegrityIssues.DoesntContainSOR2Header)]
        [InlineData(RomGuide.ChecksumAddress + 1, RomIntegrityChecker.RomIntegrityIssues.ChechsumIsIncorrect | RomIntegrityChecker.RomIntegrityIssues.ChecksumIsInconsistent)]
        [InlineData(RomGuide.RomSizeAddress + 3, RomIntegrityChecker.RomIntegrityIssues.RomSizeIsIncorrect | RomIntegrityChecker.RomIntegrityIssues.RomSizeIsInconsistent)]
        [InlineData(RomGuide.SizeInBytes - 1, RomIntegrityChecker.RomIntegrityIssues.ChecksumIsInconsistent)]
        [InlineData(RomGuide.SizeInBytes + 1, RomIntegrityChecker.RomIntegrityIssues.FileSizeIsNot2MB | RomIntegrityChecker.RomIntegrityIssues.RomSizeIsInconsistent)]
        public void IntegrityCheckFlagsEachKindOfDamage(int damagedOffset, RomIntegrityChecker.RomIntegrityIssues expected)
        {
            byte[] rom = File.ReadAllBytes(TestPack.WriteSyntheticRom());
            // An offset past the end appends bytes; -1 leaves the image untouched for the None
            // case.
            if (damagedOffset > rom.Length)
            {
                // Two more bytes of zeros: the words still add up, the length no longer matches.
                Array.Resize(ref rom, rom.Length + 2);
            }
            else if (damagedOffset >= 0)
            {
                // Flips a single bit, for example the 0x47 written at ChecksumAddress + 1 becomes
                // 0x46.
                rom[damagedOffset] ^= 0x01;
            }

            Assert.Equal(expected, RomIntegrityChecker.CheckRomIntegrity(new BinaryReaderBigEndian(new MemoryStream(rom))));
        }

        // Loads the boot scene and runs the intro until the loading screen has tried the saved path.
        private void Boot()
        {
            Start.Scenes.RegisterAll();
            SceneManager.LoadScene(0);
            // The wait ends when either the Open ROM button or the own-ROM text is shown, within
            // 600 frames; one more frame is then stepped before tests read the screen.
            Assert.True(TestPack.RunUntil(() => GameObject.Find("Open ROM") != null || GameObject.Find("Own ROM text") != null, 600));
            TestPack.Frames(1);
        }

        // Clicks "Open ROM" and answers the file dialog with the path.
        private void Pick(string path)
        {
            // The newline ends the line the dialog reads.
            Console.SetIn(new StringReader(path + "\n"));
            Click("Open ROM");
            TestPack.Frames(1);
        }

        private static void Click(string button)
        {
            // Invokes the handlers directly; a hidden button makes Find return null, so this
            // throws.
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        // The text of a shown object; null when it is hidden.
        private static string Shown(string name)
        {
            GameObject go = GameObject.Find(name);
            // Looks for a legacy UI Text first and falls back to TextMeshPro.
            return go == null ? null : go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>().text;
        }
    }
}
