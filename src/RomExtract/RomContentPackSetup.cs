/*
 * Builds the built-in content pack from a big-endian ROM reader and two encrypted text assets,
 * then registers it in ContentPacks.packs. Setup runs a fixed sequence into one ContentPack:
 * palettes, ROM entities with their AI tables, five hand-mapped effect entities, sounds and music
 * from the decrypted asset stream, eight levels of scene data, and then HUD, title and ending art.
 * The level and scene readers seek to fixed table addresses in the shared reader. Entities are
 * appended in order, so that order fixes their ids. Once the pack is registered, Setup seeds the
 * palette lines and adds the hard-coded player palettes, which UpdatePlayerPaletteLine later draws
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using UnityEngine;

namespace Sor2NewEra.RomExtract {
	/// <summary>
	/// A static holder for the extraction steps, the shared failure slot and the palette helpers
	/// used at runtime. It keeps no other state between calls.
	/// </summary>
	public static class RomContentPackSetup {
		/// <summary>
		/// These five ids match the positions where SetupOtherEntities appends its entities:
		/// Shadow, BlueHit, SmallHit, BigHit and GroundDust, in that order. The match holds only
		/// when RomGuide.entityGuides has exactly 80 entries, because SetupEntities adds one entry
		/// per guide, nulls included.
		/// </summary>
		public const int ShadowEntityId = 80;
		public const int BlueHitEntityId = 81;
		public const int SmallHitEntityId = 82;
		public const int BigHitEntityId = 83;
		public const int GroundDustEntityId = 84;
		/// <summary>
		/// Index of a ROM entity whose first animation HackGoFrames retimes. It must be less than
		/// the number of entries SetupEntities adds.
		/// </summary>
		public const int GoEntityPakcId = 78;

		public const string ShadowEntityName = "Shadow";
		public const string BlueHitEntityName = "BlueHit";
		public const string SmallHitEntityName = "SmallHit";
		public const string BigHitEntityName = "BigHit";
		public const string GroundDustEntityName = "GroundDust";

		public const string PlayerPalettePrefix = "PP"; // Prefix applied to custom player palettes when stored in the available palettes dictionary

		// Set when the setup failed; the loading screen then shows it and does not go on
		public static Exception exception;

		/// <summary>
		/// Entry point. It runs at most once per pack hash: once the original pack is registered,
		/// later calls return at once and leave exception null. A failure inside the try sets
		/// exception and returns without registering, so a later call starts the whole extraction
		/// again.
		/// </summary>
		public static void Setup(
			BinaryReaderBigEndian reader,
			TextAsset additionalData,
			TextAsset extraData
		) {
			// Cleared first so an earlier failure doesn't linger when this call succeeds or skips.
			exception = null;

			// The pack is stored under a fixed hash, not one computed from the data, so the
			// duplicate check below only asks whether the original pack is already present.
			int structuredAdditionalDataHash = ContentPacks.OriginalPackHash;
			if(ContentPacks.packs.ContainsKey(structuredAdditionalDataHash)) {
				// Original content pack already exists - No need to extract it again

				return;
			}

			// The pack fills up step by step and becomes visible to the rest of the game only at
			// the Add after the try.
			ContentPack originalPack = new ContentPack("Streets of Rage 2 (original)") {
			};
			// Copies everything from the reader's current position to the end of its stream. The
			// stream is left at its end, and the later steps seek before they read.
			MemoryStream ms = new MemoryStream();
			reader.BaseStream.CopyTo(ms);
			// The same residual bytes go to both decryptors below, so both assets depend on the
			// ROM bytes the reader holds.
			byte[] residualData = ms.ToArray();

			// Any exception from the extraction steps is caught here. Exceptions raised earlier by
			// CopyTo, or later by the palette steps after the Add, are not caught and reach the
			// caller.
			try {
				// Decrypts the additional-data asset. SetupAudio consumes it one entry at a time
				// with ReadNext.
				DataDecryptor additionalDataReader = new DataDecryptor(
					additionalData.bytes,
					residualData
				);
				// Decrypts the extra-data asset. SetupLevels reads all of it at once into a second
				// reader.
				DataDecryptor extraDataReader = new DataDecryptor(
					extraData.bytes,
					residualData
				);
				// Runs before the entity palettes. PreloadPalettes skips keys it has already
				// stored, so addresses loaded here are not loaded a second time later.
				SetupOtherPalettes(reader, originalPack);
				// ROM entities are added first so that their pack indices equal their guide
				// indices.
				SetupEntities(reader, originalPack);
				SetupEntityPalettes(reader, originalPack);
				// Must follow SetupEntities. The effect entities are appended after the ROM
				// entities, and HackGoFrames looks up a ROM entity by index.
				SetupOtherEntities(reader.BaseStream, originalPack);

				// Rewinds the shared stream before the audio and level steps. The level readers
				// seek absolutely, but the loadcues reader receives this same reader.
				reader.BaseStream.Position = 0;
				// Audio draws only on the decrypted additional data, not on the ROM reader.
				SetupAudio(originalPack, additionalDataReader);
				SetupLevels(reader, originalPack, extraDataReader);

				// The HUD provider and screen art come last and read from the same reader.
				SetupHudProvider(reader, originalPack);
				SetupTitleScreen(reader, originalPack);
				SetupEndingScreens(reader, originalPack);
			}
			catch(Exception ex) {
				// Records the failure for the loading screen. The pack is dropped and no palette
				// lines are changed.
				exception = ex;
				return;
			}

			// Adds the pack under the hash checked above. Dictionary.Add would throw on a
			// duplicate key, but the early return prevents that.
			ContentPacks.packs.Add(structuredAdditionalDataHash, originalPack);

			// At last, initialize the current PaletteLines

			SetupPaletteLines();

			// Runs after the Add and outside the try, so a failure here propagates to the caller.
			// It also runs only on the first successful setup, because later calls return early.
			SetupCustomPlayerPalettes(originalPack); // Additional palettes especially for custom players
		}

		/// <summary>
		/// Fills pack.entities one-to-one with RomGuide.entityGuides. A null guide becomes a null
		/// entry, so entity id i always sits at list index i.
		/// </summary>
		static void SetupEntities(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			for(int i = 0; i < RomGuide.entityGuides.Length; i++) {
				EntityGuide g = RomGuide.entityGuides[i];

				// A null placeholder instead of skipping, so the entities that follow keep their
				// indices.
				if(g == null) {
					// Keep inserting nulls in order to keep the indices in sync with the Unity RomEntityData

					pack.entities.Add(null);
				}
				else {

					// Create character and then the entity

					Character character = Character.Read(
						reader,
						134_828,
						18_752,
						69_668,
						i,
						g.NumAnimations,
						g.CompressedArtAddress,
						g.UncompressedArtAddress
					);
					// Builds the entity from the decoded character, passing i as its id and the
					// shared reader for any further reads.
					AEntityData entityData = new RomEntityData(
						g.Name,
						i,
						character,
						reader
					);

					// Only some ids get AI data, as SetupEntityAIData decides. The call fills the
					// logic object returned by GetLogicData.
					SetupEntityAIData(reader.BaseStream, entityData.GetLogicData(), i);

					pack.entities.Add(entityData);
				}
			}
		}

		/// <summary>
		/// Reads a byte grid into logics.aiData for entities 4 and above that have an AISettings
		/// entry, indexed as entityId - 4. For example, entity 10 uses AISettings[6]. Entities
		/// below 4, ids past the table, and null settings leave aiData untouched.
		/// </summary>
		static void SetupEntityAIData(Stream stream, LogicData logics, int entityId) {
			if(entityId < 4)
				return;
			// Bounds check for the entityId - 4 index below. An id equal to AISettings.Length + 4
			// would read one past the end.
			if(entityId >= RomGuide.AISettings.Length + 4)
				return;

			AISettingsData settings = RomGuide.AISettings[entityId - 4];

			if(settings == null)
				return;

			// Absolute seek. The grid bytes start at settings.address in the same stream.
			stream.Seek(settings.address, SeekOrigin.Begin);

			// The grid is sized lines × columns, and every cell is filled by the two passes below.
			logics.aiData = new int[settings.lines, settings.columns];
			// Despite the names, unusedColumns holds the width of the first pass (at most 32) and
			// usedColumns holds the width of any columns beyond 32. Example: columns 40 gives 32
			// and 8; columns 20 gives 20 and 0.
			int unusedColumns = Mathf.Min(settings.columns, 32);
			int usedColumns = settings.columns - unusedColumns;

			// First pass, row by row: for each line, reads that many consecutive bytes into
			// columns 0 onward. With 3 lines and 40 columns this pass consumes 96 bytes.
			for(int i = 0; i < settings.lines; i++) {
				// Read the first (up to 32) columns

				for(int j = 0; j < unusedColumns; j++) {
					// Stream.ReadByte returns -1 at end of stream, so a short stream stores -1
					// instead of throwing.
					logics.aiData[i, j] = stream.ReadByte();
				}
			}
			// Runs only when columns exceeds 32. The overflow columns of all lines are stored as a
			// second block after the first pass, not interleaved with it. With 3 lines and 40
			// columns this reads 24 more bytes into columns 32 to 39.
			if(usedColumns > 0) {
				for(int i = 0; i < settings.lines; i++) {

					// Read any exceeding columns (Shiver's case)

					for(int j = 32; j < settings.columns; j++) {
						logics.aiData[i, j] = stream.ReadByte();
					}
				}
			}
		}

		/// <summary>
		/// Preloads every palette address listed by each non-null guide. Addresses shared between
		/// guides, or already loaded by SetupOtherPalettes, are loaded only once.
		/// </summary>
		static void SetupEntityPalettes(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			for(int i = 0; i < RomGuide.entityGuides.Length; i++) {
				EntityGuide g = RomGuide.entityGuides[i];

				if(g == null)
					continue;

				PreloadPalettes(reader, pack, g.PaletteAddresses);
			}
		}

		/// <summary>
		/// Preloads palettes that are not tied to an entity guide. Their keys are the decimal
		/// address strings, for example "42464", which SetupPaletteLines later reads back.
		/// </summary>
		static void SetupOtherPalettes(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			PreloadPalettes(reader, pack, 42464);	// By default, that's the palette used by the player characters in-game (that's also the black backdrop palette)
			PreloadPalettes(reader, pack, RomGuide.EnemyAltPaletteAddresses);
			PreloadPalettes(reader, pack, 30016);	// Title screen scrollable background
			PreloadPalettes(reader, pack, 30048);	// Ending screen 1 background
		}

		/// <summary>
		/// Loads one palette into pack.availablePalettes, keyed by the address in decimal. The
		/// first load of an address wins, and later requests for the same address do nothing.
		/// </summary>
		static void PreloadPalettes(
			BinaryReaderBigEndian reader,
			ContentPack pack,
			int address
		) {
			// The key is plain decimal with no prefix, for example 30016 becomes "30016". Player
			// palettes use the "PP" prefix instead, so the two key sets stay apart.
			string addressStr = address.ToString();

			if(pack.availablePalettes.ContainsKey(addressStr)) {
				// Don't process a palette twice
				return;
			}

			// PaletteLoader receives the shared reader and the absolute address.
			Texture2D palette = PaletteLoader.Load(reader, address);

			pack.availablePalettes.Add(addressStr, palette);
		}

		/// <summary>
		/// The params overload takes an int array, such as a guide's PaletteAddresses, or a list of
		/// literals. It loads each in order through the single-address overload, so duplicates are
		/// skipped the same way.
		/// </summary>
		static void PreloadPalettes(
			BinaryReaderBigEndian reader,
			ContentPack pack,
			params int[] addresses
		) {
			// An empty array adds nothing.
			foreach(int a in addresses) {
				PreloadPalettes(reader, pack, a);
			}
		}

		/// <summary>
		/// Appends five hand-mapped entities from raw art in the ROM stream, then adjusts a ROM
		/// animation. The call order sets the ids 80 to 84 declared above.
		/// </summary>
		static void SetupOtherEntities(
			Stream artStream,
			ContentPack pack
		) {
			// The order of these five calls must match the id constants. Reordering them changes
			// which entity each constant names.
			SetupShadow(artStream, pack);
			SetupBlueHit(artStream, pack);
			SetupSmallHit(artStream, pack);
			SetupBigHit(artStream, pack);
			SetupGroundDust(artStream, pack);
			HackGoFrames(pack);
		}

		/// <summary>
		/// Retimes entity GoEntityPakcId's first animation. It depends on SetupEntities having
		/// filled that index with a non-null entity.
		/// </summary>
		static void HackGoFrames(ContentPack pack) {
			AnimationData go = pack.GetEntity(GoEntityPakcId).GetAnimationsData().animations[0];

			// Speed up the "Go!" and reload the initial frames

			go.frames[0].duration = 24;
			// Rebuilds the precomputed data for the initial frames so it reflects the new
			// duration. Without this call, that data would still hold the old timing.
			go.PrecomputeInitialFrames();
		}

		/// <summary>
		/// A single animation with one frame. The art starts at the given ROM offset and is read
		/// uncompressed.
		/// </summary>
		static void SetupShadow(
			Stream artStream,
			ContentPack pack
		) {
			SetupCustomEntity(
				artStream,
				pack,
				ShadowEntityName,
				221_352,
				false,
				new CustomFrameMapping[][] { new CustomFrameMapping[] {
					new CustomFrameMapping {
						// Four wide by one high, bottom-centre pivot, and delay 99. Only the pivot
						// is set here; the other effects keep the default.
						width = 4,
						height = 1,
						delay = 99,
						pivot = new Vector2(0.5f, 0)
					}
				}}
			);
		}

		/// <summary>
		/// A single one-frame animation, 2 × 2, with delay 2.
		/// </summary>
		static void SetupBlueHit(
			Stream artStream,
			ContentPack pack
		) {
			SetupCustomEntity(
				artStream,
				pack,
				BlueHitEntityName,
				221_480,
				false,
				new CustomFrameMapping[][] { new CustomFrameMapping[] {
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					}
				}}
			);
		}

		/// <summary>
		/// A single two-frame animation, both frames 2 × 2 with delay 2.
		/// </summary>
		static void SetupSmallHit(
			Stream artStream,
			ContentPack pack
		) {
			SetupCustomEntity(
				artStream,
				pack,
				SmallHitEntityName,
				221_736,
				false,
				new CustomFrameMapping[][] { new CustomFrameMapping[] {
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					},
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					}
				}}
			);
		}

		/// <summary>
		/// A single two-frame animation. The second frame is larger (3 × 3) than the first (2 × 2).
		/// </summary>
		static void SetupBigHit(
			Stream artStream,
			ContentPack pack
		) {
			SetupCustomEntity(
				artStream,
				pack,
				BigHitEntityName,
				221_864,
				false,
				new CustomFrameMapping[][] { new CustomFrameMapping[] {
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					},
					new CustomFrameMapping {
						width = 3,
						height = 3,
						delay = 2
					}
				}}
			);
		}

		/// <summary>
		/// A single five-frame animation. The first, third and fifth frames are 2 × 2; the second
		/// and fourth set only a delay and keep the default width and height.
		/// </summary>
		static void SetupGroundDust(
			Stream artStream,
			ContentPack pack
		) {
			SetupCustomEntity(
				artStream,
				pack,
				GroundDustEntityName,
				222_280,
				false,
				new CustomFrameMapping[][] { new CustomFrameMapping[] {
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					},
					new CustomFrameMapping {
						delay = 2
					},
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					},
					new CustomFrameMapping {
						delay = 2
					},
					new CustomFrameMapping {
						width = 2,
						height = 2,
						delay = 2
					}
				}}
			);
		}

		/// <summary>
		/// Wraps the raw art offset and frame mappings in a SimplerCharacter and appends the
		/// resulting entity to pack.entities. Its id is therefore the current list count. Each
		/// inner array of mappings is one animation, and each element of an inner array is one
		/// frame.
		/// </summary>
		static void SetupCustomEntity(
			Stream artStream,
			ContentPack pack,
			string name,
			long artAddress,
			bool isCompressed = false,
			params CustomFrameMapping[][] mappings
		) {
			SimplerCharacter character = new SimplerCharacter(
				artAddress,
				isCompressed,
				mappings
			);
			// Receives the art stream, so any reading of the art happens through this entity,
			// inside the try block of Setup.
			AEntityData entityData = new SimplerEntityData(
				name,
				character,
				artStream
			);

			pack.entities.Add(entityData);
		}

		/// <summary>
		/// Consumes the decrypted additional data strictly in sequence: 53 sound WAVs keyed "0" to
		/// "52", then 53 keyed "SE0" to "SE52", then 26 VGM tracks keyed "M0" to "M25". That makes
		/// 132 ReadNext calls, so changing any count shifts every entry that follows.
		/// </summary>
		static void SetupAudio(ContentPack pack, DataDecryptor dataReader) {
			// Sounds

			for(int i = 0; i < 53; i++) {
				string realIndex = i.ToString();

				int numChannels;
				int sampleRate;
				float[] samples = ExtractSamplesFromWavData(
					dataReader.ReadNext(),
					out numChannels,
					out sampleRate
				);
				// The clip name equals its dictionary key. The data is loaded whole into memory,
				// because streaming is false.
				AudioClip clip = AudioClip.Create(realIndex, samples.Length, numChannels, sampleRate, false);

				clip.SetData(samples, 0);
				// Sound keys are the bare index, for example "7", which sets them apart from the
				// "SE" and "M" keys below.
				pack.sounds.Add(realIndex, new PreloadedAudioClipProvider(clip));
			}

			for(int i = 0; i < 53; i++) {
				// Second bank. The same count and decoding as the first, under the "SE" prefix.
				string physicalIndex = "SE" + i.ToString();

				int numChannels;
				int sampleRate;
				float[] samples = ExtractSamplesFromWavData(
					dataReader.ReadNext(),
					out numChannels,
					out sampleRate
				);
				AudioClip clip = AudioClip.Create(physicalIndex, samples.Length, numChannels, sampleRate, false);

				clip.SetData(samples, 0);
				pack.sounds.Add(physicalIndex, new PreloadedAudioClipProvider(clip));
			}

			// Musics

			for(int i = 0; i < 26; i++) {
				string realIndex = "M" + i.ToString();
				// Each music entry is raw VGM bytes wrapped in its own MemoryStream for the
				// player.
				MemoryStream vgmStream = new MemoryStream(
					dataReader.ReadNext()
				);
				// Every player is built on the shared MusicBehaviour.AudioSource.
				VgmMusicPlayer vgmPlayer = new VgmMusicPlayer(vgmStream, MusicBehaviour.AudioSource);

				pack.musics.Add(realIndex, vgmPlayer);
			}
		}

		/// <summary>
		/// Decodes a 16-bit PCM WAV that has a 44-byte canonical header. The channel count is read
		/// at offset 22 and the sample rate at offset 24; both are little-endian, as with
		/// BinaryReader. Every byte after offset 44 is treated as interleaved sample data.
		/// </summary>
		static float[] ExtractSamplesFromWavData(
			byte[] wavData,
			out int numChannels,
			out int sampleRate
		) {
			// Load WAV data

			BinaryReader reader = new BinaryReader(
				new MemoryStream(wavData)
			);

			// Read WAV header
			reader.BaseStream.Seek(22, SeekOrigin.Begin);
			// Offset 22 holds the 16-bit channel count. The seek above lands on it directly, so
			// the format fields before it are not checked.
			numChannels = reader.ReadInt16();
			// Read straight after the channel count, so this comes from offset 24.
			sampleRate = reader.ReadInt32();

			// Read WAV samples
			float[] samples = new float[(wavData.Length - 44) / 2];
			for(int i = 0; i < samples.Length; i++) {
				// Byte offset of sample i. Sample 0 is at 44 and sample 3 at 50.
				int offset = 44 + (i * 2);

				// Samples are signed 16-bit (--> 32767)

				samples[i] = (short)(wavData[offset] | (wavData[offset + 1] << 8)) * 0.000030517578125f;	// 1/32768
			}

			return samples;
		}

		/// <summary>
		/// Sets up exactly 8 levels. The two readers and the single loadcues reader are shared by
		/// all of them, so the loadcues are read in level order and then scene order.
		/// </summary>
		static void SetupLevels(
			BinaryReaderBigEndian reader,
			ContentPack pack,
			DataDecryptor extraDataReader
		) {
			// Pepare Interactive ROM's level data reader

			BinaryReaderBigEndian extraReader = new BinaryReaderBigEndian(
				new MemoryStream(
					extraDataReader.ReadAll()
				)
			);
			// The loadcues reader keeps its own position across calls. Levels and scenes must be
			// visited in this fixed order, or each scene gets another scene's cues.
			InteractiveRomLoadcuesReader loadcuesReader = new InteractiveRomLoadcuesReader(reader, extraReader);

			// Prepare data for the 8 levels

			pack.Levels = new LevelData[8];

			for(int l = 0; l < 8; l++) {
				LevelData levelData = new LevelData();

				// Stored before its scenes are filled, so pack.Levels[l] already exists while
				// SetupLevelScenes runs.
				pack.Levels[l] = levelData;
				SetupLevelScenes(reader, levelData, l, loadcuesReader, extraReader);
			}
		}

		/// <summary>
		/// Fills one level's scenes from the ROM tables. Level index 7 gets one extra scene at the
		/// end, copied from its last ROM scene, with cloned and repeated enemy cues.
		/// </summary>
		static void SetupLevelScenes(
			BinaryReaderBigEndian reader,
			LevelData level,
			int levelIndex,
			InteractiveRomLoadcuesReader loadcuesReader,
			BinaryReaderBigEndian extraReader
		) {
			// Scroll to the amount of stages

			reader.BaseStream.Seek(0x81C6 + (levelIndex * 2), SeekOrigin.Begin);
			// The table entry at 0x81C6 + 2 × level is halved to get the scene count. For example,
			// a stored 12 gives 6 scenes; an odd value rounds down.
			int numScenes = reader.ReadUInt16() / 2;

			if(levelIndex == 7) {
				// Level 7 reserves one more slot. The block after the loop fills it.
				level.Scenes = new SceneData[numScenes + 1];
			}
			else {
				level.Scenes = new SceneData[numScenes];
			}

			for(int s = 0; s < numScenes; s++) {
				SceneData sData = new SceneData();

				// Stored before the background step, because that step receives level.Scenes.
				// Scenes with a higher index are still null at that point.
				level.Scenes[s] = sData;
				// RomGuide.SceneMusicNames[levelIndex] needs at least numScenes entries, and for
				// level 7 one more.
				sData.MusicName = RomGuide.SceneMusicNames[levelIndex][s];
				sData.SceneEnterCodeId = ReadSceneEnterCodeId(reader, levelIndex, s);
				sData.SceneExitCodeId = ReadSceneLeaveCodeId(reader, levelIndex, s);
				// Each of the next three readers seeks on its own through the level's pointer
				// table, so their order among themselves doesn't matter. They only move the shared
				// stream.
				SetupSceneWallLimits(reader, sData, levelIndex, s);
				SetupSceneScrollLimits(reader, sData, levelIndex, s);
				SetupSceneScrollableBackground(reader, sData, levelIndex, s, level.Scenes);
				// primary is false only for the level's last scene. Example: with 6 scenes, s = 0
				// to 4 are primary and s = 5 is not.
				bool primary = s < numScenes - 1;
				// The second argument is true for every scene of levels 0 to 6, and for level 7 it
				// is true for every scene except the last.
				sData.Loadcues = loadcuesReader.ReadNext(
					reader,
					levelIndex < 7 || primary,
					extraReader,
					primary
				);
				// The name comes from RomGuide through ToString, so whatever type the table holds,
				// it is stored as a string.
				sData.alternativePalette = RomGuide.SceneAltPaletteNames[levelIndex][s].ToString();

				// Specify additional actions

				if(levelIndex == 1 && s == 4) {
					// Truck shake (for Stage 2 final scene)

					sData.ScreenShakeType = SceneScreenShakeType.Truck;
				}
				else if(levelIndex == 4) {
					// Boat shake (all scenes from Stage 5)

					sData.ScreenShakeType = SceneScreenShakeType.Boat;
				}

				// Start-position offset types

				if(levelIndex == 0 && s == 2) {
					// Stage 1: Poster

					sData.StartOffsetType = SceneStartOffsetType.Stage1PosterStartOffset;
				}
				else if(levelIndex == 2 && s == 4) {
					// Stage 3: Swinging Boat

					sData.StartOffsetType = SceneStartOffsetType.Stage3SwingingBoatStartOffset;
				}
				else if(levelIndex == 4 && s == 3) {
					// Stage 5: Top Boat
					// (Stair Fight too? Didn't change anything when I tested, so I decided to not offset that one too)

					sData.StartOffsetType = SceneStartOffsetType.Stage5TopBoatStartOffset;
				}
				else if(levelIndex == 6 && s > 2) {
					// Stage 7: Elevator

					sData.StartOffsetType = SceneStartOffsetType.Stage7ElevatorStartOffset;
				}
				else if(levelIndex == 7 && s > 0) {
					// Stage 8: Elevator

					sData.StartOffsetType = SceneStartOffsetType.Stage8ElevatorStartOffset;
				}
				else if(levelIndex == 3 && s > 4 && s != 11) {
					// Stage 4: Closed room beneath the opened ground
					// (left out for secondary scene 3-12A)

					sData.StartOffsetType = SceneStartOffsetType.ClosedRoom;
				}
				
				// Specify scenes which ought to center the screens on widescreen screens ("widescreen hacks - We assume this doesn't matter in-game for 2-player local co-op)

				sData.CenterScreenForWidescreen =
						(levelIndex == 2 && s == 7) ||	// Secondary-scene 3-8
						(levelIndex == 3 && s == 4) ||	// Scene 4-5
						(levelIndex == 5 && s == 2) ||	// Scene 6-3
						(levelIndex == 5 && s == 5);	// Scene 6-6
			}

			// Stage 8 uses the latest scene multiple times

			if(levelIndex == 7) {
				// The extra level-7 scene takes everything it has from the last ROM scene,
				// numScenes − 1. Its enter code is forced to 0, and it gets fresh loadcues.
				SceneData sData = new SceneData();
				SceneData lastScene = level.Scenes[numScenes - 1];

				level.Scenes[numScenes] = sData;
				sData.MusicName = RomGuide.SceneMusicNames[levelIndex][numScenes];
				sData.SceneEnterCodeId = 0;
				// The exit behaviour moves to the extra scene, and the last ROM scene is set to
				// None. The level therefore exits only after the repeated scene.
				sData.SceneExitCodeId = lastScene.SceneExitCodeId;
				lastScene.SceneExitCodeId = SceneExitController.SceneExitType.None;
				// WallLimitsData is an int[] and ScrollableBackground is a single object, so both
				// scenes share the same instances rather than copies.
				sData.WallLimitsData = lastScene.WallLimitsData;
				sData.WallFlags = lastScene.WallFlags;
				sData.alternativePalette = lastScene.alternativePalette;
				sData.SceneUpdateCodeId = lastScene.SceneUpdateCodeId;
				sData.scrollXLimit = lastScene.scrollXLimit;
				sData.DiagonalScrollLimit = lastScene.DiagonalScrollLimit;
				sData.ScrollableBackground = lastScene.ScrollableBackground;
				// Moves the loadcues reader forward before the final ReadNext, and the ReadNext
				// below then reads with both flags false.
				loadcuesReader.AdvanceStage8Enemies(reader);
				sData.Loadcues = loadcuesReader.ReadNext(
					reader,
					false,
					extraReader,
					false
				);
				
				// Clones each enemies1 entry with triggerArgument set to 6.
				List<CharacterLoadcueData> enemies = new List<CharacterLoadcueData>(sData.Loadcues.enemies1.Length);

				for(int i = 0; i < sData.Loadcues.enemies1.Length; i++) {
					enemies.Add(new CharacterLoadcueData(sData.Loadcues.enemies1[i]) {
						triggerArgument = 6
					});
				}

				// AddRange of the list into itself doubles it, and two calls quadruple it. For
				// example, 5 enemies give 10 and then 20 entries, each original repeated four
				// times.
				enemies.AddRange(enemies);
				enemies.AddRange(enemies);

				// Stored in extraEnemies1. The enemies1 array read above stays in place.
				sData.Loadcues.extraEnemies1 = enemies.ToArray();
			}
		}

		/// <summary>
		/// Reads a signed 16-bit value from the level's scene-enter table at 0x80E8, using 2-byte
		/// entries per scene.
		/// </summary>
		static int ReadSceneEnterCodeId(
			BinaryReaderBigEndian reader,
			int levelIndex,
			int sceneIndex
		) {
			// Seek to the relevant index and read the int16 address

			PositionStreamOnSceneSpecificData(reader, 0x80E8, levelIndex, sceneIndex);

			return reader.ReadInt16();
		}

		/// <summary>
		/// Resolves the scene-exit table entry at 0x81B2 to an absolute address, then maps that
		/// address to an exit type. Any address not listed maps to None.
		/// </summary>
		static SceneExitController.SceneExitType ReadSceneLeaveCodeId(
			BinaryReaderBigEndian reader,
			int levelIndex,
			int sceneIndex
		) {
			// Seek to the relevant index and read the int16 offeset

			PositionStreamOnSceneSpecificData(reader, 0x81B2, levelIndex, sceneIndex);

			// The stored value is relative to its own position. After the read, Position is two
			// bytes past the entry, hence the −2. Example: an entry at 0x8200 holding 0x0306 gives
			// 0x8506, which is SimpleFadeOut.
			int address = (reader.ReadInt16()) + (int)reader.BaseStream.Position - 2;

			// Return enumeration Id

			switch(address) {
				case 0x839C:
					return SceneExitController.SceneExitType.None;
				// Two table addresses map to the same exit type, here and for LeaveToTheRight.
				case 0x8506:
				case 0x8510:
					return SceneExitController.SceneExitType.SimpleFadeOut;
				case 0x8452:
				case 0x845C:
					return SceneExitController.SceneExitType.LeaveToTheRight;
				case 0x8626:
					return SceneExitController.SceneExitType.BreakTruckDoor;
				case 0x8550:
					return SceneExitController.SceneExitType.EnterBaseballElevator;
				case 0x841A:
					return SceneExitController.SceneExitType.LeaveBaseballElevator;
				case 0x839E:
					return SceneExitController.SceneExitType.Level8ElevatorHealth;
				case 0x897E:
					return SceneExitController.SceneExitType.LevelEnding;
				case 0x8976:
					return SceneExitController.SceneExitType.EndGame;
				default:
					return SceneExitController.SceneExitType.None;
			}
		}

		/// <summary>
		/// Follows a two-level table. It reads the level's signed 16-bit pointer at indexAddress +
		/// 2 × level, then moves by that pointer plus sceneIndex × sceneOffsetSize. The pointer is
		/// counted from its own entry. Example: indexAddress 0x80E8, level 1 → entry at 0x80EA;
		/// pointer 0x20 → 0x810A; scene 3 with size 2 → 0x8110.
		/// </summary>
		internal static void PositionStreamOnSceneSpecificData(
			BinaryReaderBigEndian reader,
			int indexAddress,
			int levelIndex,
			int sceneIndex,
			int sceneOffsetSize = 2
		) {
			// Seek to the relevant index and read the int16 address

			reader.BaseStream.Seek(indexAddress + (levelIndex * 2), SeekOrigin.Begin);
			// Signed, so a negative pointer moves the stream backwards.
			int baseAddress = reader.ReadInt16();

			// Seek to the data's offset

			reader.BaseStream.Seek(baseAddress - 2 + (sceneIndex * sceneOffsetSize), SeekOrigin.Current);
		}

		/// <summary>
		/// Same two-level lookup as PositionStreamOnSceneSpecificData, with the table at 0xD890 and
		/// 16-byte records. Each record gives six signed limits and then a flags word, which is 14
		/// of the 16 bytes.
		/// </summary>
		static void SetupSceneWallLimits(
			BinaryReaderBigEndian reader,
			SceneData scene,
			int levelIndex,
			int sceneIndex
		) {
			// Seek to the relevant index and read the int16 address

			reader.BaseStream.Seek(0xD890 + (levelIndex * 2), SeekOrigin.Begin);
			// Signed, so a negative pointer moves the stream backwards. Counted from the entry's
			// own position, which is why the seek subtracts 2.
			int baseAddress = reader.ReadInt16();

			// Seek to the data's offset

			reader.BaseStream.Seek(baseAddress - 2 + (sceneIndex * 16), SeekOrigin.Current);

			// Always six values, read in stored order.
			scene.WallLimitsData = new int[6];

			for(int i = 0; i < scene.WallLimitsData.Length; i++) {
				scene.WallLimitsData[i] = reader.ReadInt16();
			}

			// The seventh word of the record. The last two bytes of the record are not read.
			scene.WallFlags = reader.ReadInt16();
		}

		/// <summary>
		/// Same lookup, with the table at 0x3996 and 8-byte records: the horizontal scroll limit,
		/// the background width and height, and a flag word.
		/// </summary>
		static void SetupSceneScrollLimits(
			BinaryReaderBigEndian reader,
			SceneData scene,
			int levelIndex,
			int sceneIndex
		) {
			// Seek to the relevant index and read the int16 address

			reader.BaseStream.Seek(0x3996 + (levelIndex * 2), SeekOrigin.Begin);
			// Signed, and counted from the entry's own position, like the other tables.
			int baseAddress = reader.ReadInt16();

			// Seek to the data's offset

			reader.BaseStream.Seek(baseAddress - 2 + (sceneIndex * 8), SeekOrigin.Current);

			scene.scrollXLimit = reader.ReadInt16();

			// Width is read before height, following the record's order.
			Vector2Int backgroundSizePixels = new Vector2Int(
				reader.ReadInt16(),
				reader.ReadInt16()
			);

			// A non-zero fourth word turns on the diagonal limit, set to the background size. When
			// it is zero, DiagonalScrollLimit is not assigned.
			if(reader.ReadInt16() != 0) {
				scene.DiagonalScrollLimit = backgroundSizePixels;
			}
		}

		/// <summary>
		/// Builds the scene's layer data from RomBackgroundLayerData, then lets a
		/// RomScrollableBackground read itself from the ROM with that data.
		/// </summary>
		static void SetupSceneScrollableBackground(
			BinaryReaderBigEndian reader,
			SceneData scene,
			int levelIndex,
			int sceneIndex,
			SceneData[] allScenes
		) {
			// Now set up scrollable background data sturcture

			SceneBackgroundLayerData[] datas = RomBackgroundLayerData.Get(levelIndex, sceneIndex);

			// A new SceneData has no background yet, so one is created. An existing background of
			// another type would make the cast below yield null.
			if(scene.ScrollableBackground == null) {
				scene.ScrollableBackground = new RomScrollableBackground();
			}

			(scene.ScrollableBackground as RomScrollableBackground).Read(
				reader,
				levelIndex,
				sceneIndex,
				datas,
				allScenes
			);
		}

		static void SetupHudProvider(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			// The HUD provider reads what it needs from the shared reader when it is constructed.
			pack.hudProvider = new RomHudProvider(reader);
		}

		static void SetupTitleScreen(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			// Title screen: compressed tiles, an uncompressed 34 × 17 plane map and one palette,
			// all at fixed ROM offsets.
			pack.titleScreen = GetMapArt(reader, 0x39018, 232_340, 23_956, 34, 17);
		}

		static void SetupEndingScreens(
			BinaryReaderBigEndian reader,
			ContentPack pack
		) {
			// One ending screen per RomGuide.EndingScreens entry, in table order. Each is an 18 ×
			// 12 map whose plane data is compressed.
			pack.endingScreens = new List<IGameObjectProvider>(RomGuide.EndingScreens.Length);

			foreach(EndingScreenData d in RomGuide.EndingScreens) {
				pack.endingScreens.Add(
					GetMapArt(
						reader,
						d.compressedArtAddress,
						d.planeMapAddress,
						d.paletteAddress,
						18,
						12,
						true
					)
				);
			}
		}

		/// <summary>
		/// Assembles a tile-map provider from three ROM parts: compressed art tiles, a palette and
		/// a plane map. The plane is either decompressed from mapAddress or read in place. Each
		/// part is located by its own address rather than by the current stream position.
		/// </summary>
		static RomTileMapsObjectProvider GetMapArt(
			BinaryReaderBigEndian reader,
			int artAddress,
			int mapAddress,
			int paletteAddress,
			int width = 32,
			int height = 32,
			bool planesCompressed = false
		) {
			Stream s = reader.BaseStream;
			RomTiledTexture2D artTiles = RomScrollableBackground.ReadCompressedArtTiles(s, artAddress);
			// Loaded directly, not through PreloadPalettes, so this palette is not added to
			// availablePalettes.
			Texture2D palette = PaletteLoader.Load(reader, paletteAddress);
			PlaneMap plane;

			// Compressed planes are decompressed into a separate big-endian reader. The
			// uncompressed case seeks the shared stream to mapAddress and reads in place.
			if(planesCompressed) {
				plane = PlaneMap.Read(
					new BinaryReaderBigEndian(
						ArtDecompressor.Run(reader.BaseStream, mapAddress)
					),
					width,
					height,
					true
				);
			}
			else {
				reader.BaseStream.Seek(mapAddress, SeekOrigin.Begin);
				plane = PlaneMap.Read(
					reader,
					width,
					height,
					true
				);
			}

			// The same palette is used in both slots of the array.
			Texture2D[] palettes = new Texture2D[] {
				palette,
				palette
			};
			return new RomTileMapsObjectProvider(
				plane,
				artTiles,
				palettes,
				null
			);
		}

		static void SetupPaletteLines() {
			Texture2D playerDefaultPalette = ContentPacks.Original.GetPalette(42_464);	// I.e. Axel and Blaze's default palette

			// The 1st PaletteLine is used for player sprites, the 7th is used for some UI elements with palette 41_824, the last 3 are FG/BG backdrops
			
			PaletteLines.SetPaletteLine(0, playerDefaultPalette);
			PaletteLines.SetPaletteLine(4, playerDefaultPalette);
			PaletteLines.SetPaletteLine(5, playerDefaultPalette);
			PaletteLines.SetPaletteLine(6, playerDefaultPalette);
			PaletteLines.SetPaletteLine(7, playerDefaultPalette);
		}

		/// <summary>
		/// Adds the hard-coded 16-colour player palettes under keys made of "PP", the entity index
		/// and the palette number. Entity 0 gets PP00 to PP05, entity 1 PP10 to PP111, entity 2
		/// PP20 to PP25, and entity 3 PP30 to PP34. Dictionary.Add throws on a repeated key.
		/// </summary>
		static void SetupCustomPlayerPalettes(ContentPack pack) {
			// Entity #0 custom palettes
			int index = 0;

			// Colour channels are written as n/256, so 255 becomes about 0.996 and 0 stays 0.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 0.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(243f/256f, 211f/256f, 187f/256f),
					new Color(14f/256f, 0f/256f, 0f/256f),
					new Color(187f/256f, 136f/256f, 102f/256f),
					new Color(119f/256f, 68f/256f, 34f/256f),
					new Color(68f/256f, 0f/256f, 0f/256f),
					new Color(243f/256f, 254f/256f, 255f/256f),
					new Color(208f/256f, 229f/256f, 226f/256f),
					new Color(238f/256f, 0f/256f, 0f/256f),
					new Color(170f/256f, 0f/256f, 0f/256f),
					new Color(102f/256f, 0f/256f, 0f/256f),
					new Color(165f/256f, 134f/256f, 132f/256f),
					new Color(107f/256f, 73f/256f, 74f/256f),
					new Color(238f/256f, 238f/256f, 0f/256f),
					new Color(238f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 1.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(204f/256f, 255f/256f, 204f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(136f/256f, 204f/256f, 76f/256f),
					new Color(61f/256f, 146f/256f, 9f/256f),
					new Color(0f/256f, 68f/256f, 34f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 85f/256f, 238f/256f),
					new Color(170f/256f, 34f/256f, 170f/256f),
					new Color(102f/256f, 34f/256f, 102f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 238f/256f, 0f/256f),
					new Color(238f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 2.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(255f/256f, 238f/256f, 0f/256f),
					new Color(221f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 153f/256f, 255f/256f),
					new Color(17f/256f, 68f/256f, 170f/256f),
					new Color(0f/256f, 0f/256f, 119f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(255f/256f, 255f/256f, 119f/256f),
					new Color(238f/256f, 204f/256f, 68f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 3.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(204f/256f, 102f/256f, 0f/256f),
					new Color(136f/256f, 34f/256f, 0f/256f),
					new Color(136f/256f, 204f/256f, 136f/256f),
					new Color(68f/256f, 170f/256f, 68f/256f),
					new Color(34f/256f, 102f/256f, 34f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(238f/256f, 238f/256f, 0f/256f),
					new Color(238f/256f, 170f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			// Holds the same sixteen colours as PP110 further down.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 4.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(255f/256f, 255f/256f, 255f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 68f/256f, 0f/256f),
					new Color(204f/256f, 34f/256f, 0f/256f),
					new Color(102f/256f, 0f/256f, 0f/256f),
					new Color(68f/256f, 68f/256f, 68f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(0f/256f, 0f/256f, 34f/256f),
					new Color(187f/256f, 204f/256f, 255f/256f),
					new Color(68f/256f, 68f/256f, 204f/256f),
					new Color(255f/256f, 85f/256f, 0f/256f),
					new Color(153f/256f, 0f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			// Two of the red channels are written as decimal fractions instead of n/256.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 5.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(183f/256f, 183f/256f, 183f/256f),
					new Color(30f/256f, 0f/256f, 0f/256f),
					new Color(149f/256f, 139f/256f, 170f/256f),
					new Color(135f/256f, 70f/256f, 70f/256f),
					new Color(37f/256f, 40f/256f, 66f/256f),
					new Color(191f/256f, 17f/256f, 17f/256f),
					new Color(115f/256f, 5f/256f, 5f/256f),
					new Color(137f/256f, 130f/256f, 168f/256f),
					new Color(93f/256f, 36f/256f, 36f/256f),
					new Color(24f/256f, 25f/256f, 32f/256f),
					new Color(65f/256f, 12f/256f, 116f/256f),
					new Color(0.5765625f, 0f, 0f),
					new Color(255f/256f, 255f/256f, 255f/256f),
					new Color(207f/256f, 205f/256f, 220f/256f),
					new Color(0.0890625f, 0f, 0f)
				})
			);

			// Entity #1 custom palettes
			index = 1;

			// Entity 1 palettes are written directly as 0–1 floats. Key example: index 1 with
			// number 0 gives "PP10".
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 0.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.929f, 0.929f, 0.929f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.929f, 0.664f, 0.398f),
					new Color(0.664f, 0.398f, 0.132f),
					new Color(0.398f, 0.132f, 0f),
					new Color(0.125f, 0.125f, 0.125f),
					new Color(0f, 0f, 0f),
					new Color(0.996f, 0.187f, 0.191f),
					new Color(0.675f, 0f, 0f),
					new Color(0.386f, 0f, 0f),
					new Color(0.664f, 0.664f, 0.664f),
					new Color(0.398f, 0.398f, 0.398f),
					new Color(0.929f, 0.929f, 0f),
					new Color(0.929f, 0.531f, 0f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 1.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(187f/256f, 102f/256f, 34f/256f),
					new Color(119f/256f, 68f/256f, 17f/256f),
					new Color(51f/256f, 17f/256f, 0f/256f),
					new Color(255f/256f, 34f/256f, 0f/256f),
					new Color(153f/256f, 0f/256f, 0f/256f),
					new Color(153f/256f, 204f/256f, 153f/256f),
					new Color(68f/256f, 153f/256f, 68f/256f),
					new Color(0f/256f, 68f/256f, 17f/256f),
					new Color(187f/256f, 187f/256f, 187f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(51f/256f, 204f/256f, 51f/256f),
					new Color(17f/256f, 119f/256f, 17f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 2.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 187f/256f, 136f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(187f/256f, 68f/256f, 0f/256f),
					new Color(102f/256f, 51f/256f, 0f/256f),
					new Color(204f/256f, 255f/256f, 102f/256f),
					new Color(153f/256f, 170f/256f, 51f/256f),
					new Color(102f/256f, 119f/256f, 0f/256f),
					new Color(153f/256f, 136f/256f, 221f/256f),
					new Color(85f/256f, 68f/256f, 119f/256f),
					new Color(255f/256f, 170f/256f, 0f/256f),
					new Color(221f/256f, 153f/256f, 102f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 3.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 68f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(68f/256f, 68f/256f, 255f/256f),
					new Color(34f/256f, 34f/256f, 136f/256f),
					new Color(187f/256f, 136f/256f, 238f/256f),
					new Color(136f/256f, 68f/256f, 221f/256f),
					new Color(68f/256f, 17f/256f, 153f/256f),
					new Color(204f/256f, 187f/256f, 187f/256f),
					new Color(136f/256f, 102f/256f, 102f/256f),
					new Color(204f/256f, 221f/256f, 238f/256f),
					new Color(221f/256f, 153f/256f, 85f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 4.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(255f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(119f/256f, 51f/256f, 0f/256f),
					new Color(119f/256f, 0f/256f, 136f/256f),
					new Color(51f/256f, 0f/256f, 85f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(204f/256f, 204f/256f, 204f/256f),
					new Color(136f/256f, 136f/256f, 136f/256f),
					new Color(221f/256f, 153f/256f, 221f/256f),
					new Color(153f/256f, 51f/256f, 153f/256f),
					new Color(221f/256f, 136f/256f, 255f/256f),
					new Color(187f/256f, 102f/256f, 153f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 5.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(68f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 85f/256f, 0f/256f),
					new Color(255f/256f, 221f/256f, 187f/256f),
					new Color(187f/256f, 153f/256f, 119f/256f),
					new Color(102f/256f, 85f/256f, 68f/256f),
					new Color(204f/256f, 204f/256f, 221f/256f),
					new Color(119f/256f, 119f/256f, 153f/256f),
					new Color(238f/256f, 238f/256f, 153f/256f),
					new Color(170f/256f, 170f/256f, 34f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 6.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(34f/256f, 153f/256f, 17f/256f),
					new Color(17f/256f, 85f/256f, 0f/256f),
					new Color(255f/256f, 238f/256f, 0f/256f),
					new Color(238f/256f, 153f/256f, 0f/256f),
					new Color(170f/256f, 85f/256f, 17f/256f),
					new Color(153f/256f, 153f/256f, 187f/256f),
					new Color(85f/256f, 68f/256f, 102f/256f),
					new Color(187f/256f, 238f/256f, 136f/256f),
					new Color(170f/256f, 170f/256f, 51f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 7.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 255f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(153f/256f, 153f/256f, 255f/256f),
					new Color(85f/256f, 85f/256f, 255f/256f),
					new Color(34f/256f, 34f/256f, 85f/256f),
					new Color(170f/256f, 0f/256f, 255f/256f),
					new Color(85f/256f, 51f/256f, 119f/256f),
					new Color(238f/256f, 170f/256f, 85f/256f),
					new Color(170f/256f, 85f/256f, 34f/256f),
					new Color(102f/256f, 51f/256f, 0f/256f),
					new Color(136f/256f, 170f/256f, 136f/256f),
					new Color(68f/256f, 102f/256f, 34f/256f),
					new Color(170f/256f, 119f/256f, 255f/256f),
					new Color(102f/256f, 34f/256f, 221f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 8.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 68f/256f, 0f/256f),
					new Color(255f/256f, 68f/256f, 0f/256f),
					new Color(170f/256f, 34f/256f, 34f/256f),
					new Color(187f/256f, 187f/256f, 221f/256f),
					new Color(136f/256f, 102f/256f, 204f/256f),
					new Color(85f/256f, 51f/256f, 136f/256f),
					new Color(187f/256f, 221f/256f, 34f/256f),
					new Color(119f/256f, 153f/256f, 34f/256f),
					new Color(255f/256f, 221f/256f, 0f/256f),
					new Color(255f/256f, 153f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 9.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(237f/256f, 201f/256f, 255f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(159f/256f, 93f/256f, 44f/256f),
					new Color(85f/256f, 34f/256f, 0f/256f),
					new Color(34f/256f, 17f/256f, 0f/256f),
					new Color(85f/256f, 0f/256f, 0f/256f),
					new Color(17f/256f, 0f/256f, 0f/256f),
					new Color(255f/256f, 187f/256f, 0f/256f),
					new Color(238f/256f, 85f/256f, 0f/256f),
					new Color(153f/256f, 51f/256f, 0f/256f),
					new Color(179f/256f, 113f/256f, 222f/256f),
					new Color(121f/256f, 56f/256f, 8f/256f),
					new Color(255f/256f, 68f/256f, 68f/256f),
					new Color(216f/256f, 19f/256f, 19f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			// The number here has two digits, so the key is "PP110". It holds the same colours as
			// PP04.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 10.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(255f/256f, 255f/256f, 255f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 68f/256f, 0f/256f),
					new Color(204f/256f, 34f/256f, 0f/256f),
					new Color(102f/256f, 0f/256f, 0f/256f),
					new Color(68f/256f, 68f/256f, 68f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(0f/256f, 0f/256f, 34f/256f),
					new Color(187f/256f, 204f/256f, 255f/256f),
					new Color(68f/256f, 68f/256f, 204f/256f),
					new Color(255f/256f, 85f/256f, 0f/256f),
					new Color(153f/256f, 0f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			// The key is "PP111", the last of entity 1's twelve custom palettes.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 11.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(106f/256f, 106f/256f, 106f/256f),
					new Color(66f/256f, 69f/256f, 66f/256f),
					new Color(33f/256f, 32f/256f, 33f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(238f/256f, 238f/256f, 0f/256f),
					new Color(238f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			// Entity #2 custom palettes
			index = 2;

			// Entity 2 palettes are also written as 0–1 floats. Keys run PP20 to PP25.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 0.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.929f, 0.929f, 0.929f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.929f, 0.796f, 0.531f),
					new Color(0.796f, 0.531f, 0.265f),
					new Color(0.531f, 0.265f, 0.132f),
					new Color(0.378f, 0.378f, 0.925f),
					new Color(0.132f, 0.265f, 0.531f),
					new Color(0.73f, 0.863f, 0.398f),
					new Color(0.464f, 0.597f, 0.265f),
					new Color(0.265f, 0.398f, 0f),
					new Color(0.597f, 0.597f, 0.597f),
					new Color(0.332f, 0.332f, 0.332f),
					new Color(0.996f, 0.996f, 0.996f),
					new Color(0.796f, 0.796f, 0.796f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 1.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.929f, 0.929f, 0.929f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.929f, 0.796f, 0.531f),
					new Color(0.796f, 0.476f, 0.265f),
					new Color(0.597f, 0.285f, 0.128f),
					new Color(0.863f, 0.199f, 0.863f),
					new Color(0.597f, 0f, 0.597f),
					new Color(0.929f, 0f, 0f),
					new Color(0.664f, 0f, 0f),
					new Color(0.398f, 0f, 0f),
					new Color(0.664f, 0.664f, 0.996f),
					new Color(0.332f, 0.398f, 0.597f),
					new Color(0.996f, 0.73f, 0.996f),
					new Color(0.921f, 0.589f, 0.921f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 2.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.929f, 0.929f, 0.929f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.996f, 0.73f, 0.531f),
					new Color(0.597f, 0.398f, 0.265f),
					new Color(0.414f, 0.125f, 0f),
					new Color(0.066f, 0.398f, 0.265f),
					new Color(0.132f, 0.199f, 0.132f),
					new Color(0.996f, 0.949f, 0.621f),
					new Color(0.976f, 0.851f, 0.253f),
					new Color(0.828f, 0.531f, 0.027f),
					new Color(0.664f, 0.664f, 0.664f),
					new Color(0.398f, 0.398f, 0.398f),
					new Color(0.531f, 0.796f, 0.73f),
					new Color(0.598f, 0.636f, 0.46f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 3.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.929f, 0.929f, 0.929f),
					new Color(0.117f, 0.117f, 0.117f),
					new Color(0.945f, 0.71f, 0.48f),
					new Color(0.773f, 0.488f, 0.328f),
					new Color(0.484f, 0.179f, 0.179f),
					new Color(0.265f, 0.738f, 0f),
					new Color(0.082f, 0.34f, 0f),
					new Color(0.398f, 0.73f, 0.929f),
					new Color(0.265f, 0.464f, 0.664f),
					new Color(0.132f, 0.332f, 0.398f),
					new Color(0.664f, 0.664f, 0.664f),
					new Color(0.398f, 0.398f, 0.398f),
					new Color(0.91f, 0.996f, 0.429f),
					new Color(0.875f, 0.71f, 0.648f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 4.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.894f, 0.761f, 0.695f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.722f, 0.48f, 0.238f),
					new Color(0.531f, 0.265f, 0.132f),
					new Color(0.265f, 0f, 0f),
					new Color(0.593f, 0.315f, 0.957f),
					new Color(0.351f, 0f, 0.734f),
					new Color(0.996f, 0.464f, 0f),
					new Color(0.796f, 0f, 0f),
					new Color(0.531f, 0f, 0f),
					new Color(0.796f, 0.996f, 0f),
					new Color(0.398f, 0.531f, 0f),
					new Color(0.996f, 0.742f, 0.949f),
					new Color(0.769f, 0.492f, 0.332f),
					new Color(0f, 0f, 0f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 5.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f, 0f, 0f),
					new Color(0.859f, 0.761f, 0.71f),
					new Color(0.132f, 0.132f, 0.132f),
					new Color(0.632f, 0.41f, 0.191f),
					new Color(0.355f, 0.128f, 0f),
					new Color(0.152f, 0.05f, 0f),
					new Color(0.316f, 0f, 0f),
					new Color(0.09f, 0f, 0f),
					new Color(0.996f, 0.722f, 0f),
					new Color(0.902f, 0.328f, 0f),
					new Color(0.582f, 0.171f, 0f),
					new Color(0.664f, 0.664f, 0.664f),
					new Color(0.398f, 0.398f, 0.398f),
					new Color(0.984f, 0.265f, 0.265f),
					new Color(0.605f, 0.171f, 0.171f),
					new Color(0f, 0f, 0f)
				})
			);

			// Entity #3 custom palettes
			index = 3;

			// Holds the same sixteen colours as PP02. Entity 3 keys run PP30 to PP34.
			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 0.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(255f/256f, 238f/256f, 0f/256f),
					new Color(221f/256f, 136f/256f, 0f/256f),
					new Color(0f/256f, 153f/256f, 255f/256f),
					new Color(17f/256f, 68f/256f, 170f/256f),
					new Color(0f/256f, 0f/256f, 119f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(255f/256f, 255f/256f, 119f/256f),
					new Color(238f/256f, 204f/256f, 68f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 1.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(255f/256f, 255f/256f, 255f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 187f/256f, 102f/256f),
					new Color(187f/256f, 119f/256f, 51f/256f),
					new Color(102f/256f, 51f/256f, 17f/256f),
					new Color(68f/256f, 136f/256f, 51f/256f),
					new Color(34f/256f, 85f/256f, 17f/256f),
					new Color(255f/256f, 153f/256f, 255f/256f),
					new Color(255f/256f, 85f/256f, 255f/256f),
					new Color(187f/256f, 51f/256f, 170f/256f),
					new Color(187f/256f, 187f/256f, 187f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(170f/256f, 204f/256f, 102f/256f),
					new Color(119f/256f, 187f/256f, 51f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 2.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(70f/256f, 62f/256f, 62f/256f),
					new Color(33f/256f, 31f/256f, 31f/256f),
					new Color(170f/256f, 170f/256f, 238f/256f),
					new Color(102f/256f, 102f/256f, 204f/256f),
					new Color(34f/256f, 68f/256f, 136f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(231f/256f, 81f/256f, 81f/256f),
					new Color(195f/256f, 26f/256f, 26f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 3.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(0f/256f, 14f/256f, 228f/256f),
					new Color(0f/256f, 8f/256f, 135f/256f),
					new Color(170f/256f, 170f/256f, 238f/256f),
					new Color(102f/256f, 102f/256f, 204f/256f),
					new Color(34f/256f, 68f/256f, 136f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(128f/256f, 136f/256f, 255f/256f),
					new Color(59f/256f, 67f/256f, 187f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);

			pack.availablePalettes.Add(
				PlayerPalettePrefix + index.ToString() + 4.ToString(),
				PaletteLoader.Create(new Color[] {
					new Color(0f/256f, 0f/256f, 0f/256f),
					new Color(238f/256f, 238f/256f, 238f/256f),
					new Color(34f/256f, 34f/256f, 34f/256f),
					new Color(238f/256f, 170f/256f, 102f/256f),
					new Color(170f/256f, 102f/256f, 34f/256f),
					new Color(102f/256f, 34f/256f, 0f/256f),
					new Color(153f/256f, 0f/256f, 204f/256f),
					new Color(102f/256f, 0f/256f, 102f/256f),
					new Color(153f/256f, 255f/256f, 0f/256f),
					new Color(51f/256f, 204f/256f, 0f/256f),
					new Color(0f/256f, 102f/256f, 0f/256f),
					new Color(170f/256f, 170f/256f, 170f/256f),
					new Color(102f/256f, 102f/256f, 102f/256f),
					new Color(255f/256f, 204f/256f, 255f/256f),
					new Color(204f/256f, 102f/256f, 255f/256f),
					new Color(0f/256f, 0f/256f, 0f/256f)
				})
			);
		}

		/// <summary>
		/// Palette counts per player entity, zero for any other id. Each total is two more than the
		/// number of custom palettes added above for that entity: 6, 12, 6 and 5.
		/// </summary>
		public static int GetNumOfPlayerPalettes(int entityId) {
			switch(entityId) {
				case 0:
					return 8;
				case 1:
					return 14;
				case 2:
					return 8;
				case 3:
					return 7;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Picks a palette for a player and writes it to that player's palette line. Indices below
		/// the entity's guide palette count use ROM palettes, and higher indices move on to the
		/// "PP" custom palettes.
		/// </summary>
		public static void UpdatePlayerPaletteLine(
			int playerId,
			int entityId,
			int paletteIndex
		) {
			// Always reads from the original pack, whichever pack is otherwise in use.
			ContentPack pack = ContentPacks.Original;
			Texture2D palette;
			// entityId must index a non-null guide, otherwise this lookup throws.
			int numOfEnemyPalettes = RomGuide.entityGuides[entityId].PaletteAddresses.Length;

			// Example: if the guide lists 2 addresses, index 1 gives the second ROM palette and
			// index 5 gives key "PP" + entity + "3", such as "PP13".
			if(paletteIndex < numOfEnemyPalettes) {
				// Regular palette

				palette = pack.GetPalette(
					RomGuide.entityGuides[entityId].PaletteAddresses[paletteIndex]
				);
			}
			else {
				// Custom player-only palette

				palette = pack.GetPalette(
					PlayerPalettePrefix + entityId.ToString() + (paletteIndex - numOfEnemyPalettes).ToString()
				);
			}

			// The line number comes from PaletteLines for the given player id, so each player's
			// choice affects only its own line.
			PaletteLines.SetPaletteLine((int)PaletteLines.GetPaletteLineForPlayerId(playerId), palette);
		}
	}
}
