/*
 * Walks the loadcue tables of two big-endian readers, the main ROM and an extra stream, and turns
 * each scene's records into a SceneLoadcuesData. The extra stream keeps the same layout with every
 * address moved down by LevelListAddress. For the current level, the constructor and
 * AdvanceToNextLevel resolve three cursors per reader: two enemy tables and one item table.
 * ReadNext then reads the current scene's records from all six cursors, and the cursors keep their
 * place between calls. Afterwards it either bumps the scene counter or moves to the next level.
 * Records are only read forward, so ReadNext must be called once per scene, in order, starting
 * from level 0.
 */
using System.Collections.Generic;
using System.IO;
using Sor2NewEra.RomExtract;
using Sor2NewEra.Realm;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// CAUTION : this class deals with ram a lot of time and this is mostly for debbuging purporses, we should
    /// not use this on the final build.
    /// </summary>
    public class InteractiveRomLoadcuesReader
    {
        /// <summary>
        /// Start of the level list; each level has a 2-byte entry, which is why AdvanceToNextLevel
        /// steps by 2.
        /// </summary>
        private const int LevelListAddress = 0x1EF49C;

        /// <summary>
        /// Absolute position in the main ROM; the extra reader reaches the same entry by adding
        /// -LevelListAddress.
        /// </summary>
        private int currentLevelAddress;

        // Original game enemies
        private int currentEnemy1Address;
        /// <summary>
        /// Each enemy and item cursor points at the next unread record of its table and is moved
        /// forward by ref in ReadNext.
        /// </summary>
        private int currentEnemy2Address;
        private int currentItemAddress;
        // Extra game enemies
        private int currentExtraEnemy1Address;
        private int currentExtraEnemy2Address;
        private int currentExtraItemAddress;

        /// <summary>
        /// Records whose scene byte halved is not above this value belong to the scene being read;
        /// it resets to 0 on every new level.
        /// </summary>
        private int currentSceneId;
        private int currentLevelId;

        public InteractiveRomLoadcuesReader(
            RomExtract.BinaryReaderBigEndian reader,
            RomExtract.BinaryReaderBigEndian extraReader)
        {
            currentLevelAddress = LevelListAddress;
            currentLevelId = 0;
            currentSceneId = 0;

            // currentLevelAddress must already be set, because ReadInitialLevelAddresses reads it
            // to find the level entry.
            ReadInitialLevelAddresses(reader, out currentEnemy1Address, out currentEnemy2Address, out currentItemAddress);
            // The -LevelListAddress offset turns the main-ROM address of the level entry, and each
            // pointer read, into a position in the extra stream, e.g. LevelListAddress itself
            // becomes position 0.
            ReadInitialLevelAddresses(extraReader, out currentExtraEnemy1Address, out currentExtraEnemy2Address, out currentExtraItemAddress, offset: -LevelListAddress);
        }

        /// <summary>
        /// Follows two self-relative 16-bit hops and then reads three absolute 32-bit pointers.
        /// Example: a word 0x20 at 0x100 leads to 0x120, where a word 0x40 leads to 0x160; the
        /// pointers are then read from 0x162, 0x166 and 0x16A.
        /// </summary>
        private void ReadInitialLevelAddresses(
            RomExtract.BinaryReaderBigEndian reader,
            out int currentEnemy1Address, out int currentEnemy2Address, out int currentItemAddress,
            int offset = 0)
        {
            int curAddress = currentLevelAddress + offset;

            reader.BaseStream.Seek(curAddress, SeekOrigin.Begin);
            // The word is relative to the address it was read from, not to the start of the ROM.
            int becomesClassicSceneAddress  = curAddress + reader.ReadUInt16();

            reader.BaseStream.Seek(becomesClassicSceneAddress, SeekOrigin.Begin);
            int sceneAddress = becomesClassicSceneAddress + reader.ReadUInt16();

            // The 2 bytes before the three pointers are skipped and not used here.
            reader.BaseStream.Seek(sceneAddress + 2, SeekOrigin.Begin);
            // The pointers in the data are absolute ROM addresses, so the offset rebases them for
            // the extra stream; the item cursor is rebased here as well.
            currentEnemy1Address = reader.ReadInt32() + offset;
            currentEnemy2Address = reader.ReadInt32() + offset;
            currentItemAddress = reader.ReadInt32() + offset;
        }

        /// <summary>
        /// Re-resolving all six cursors drops any unread records of the old level.
        /// </summary>
        private void AdvanceToNextLevel(RomExtract.BinaryReaderBigEndian reader, RomExtract.BinaryReaderBigEndian extraReader)
        {
            currentLevelAddress += 2;
            currentLevelId++;
            currentSceneId = 0;

            ReadInitialLevelAddresses(reader, out currentEnemy1Address, out currentEnemy2Address, out currentItemAddress);
            ReadInitialLevelAddresses(extraReader, out currentExtraEnemy1Address, out currentExtraEnemy2Address, out currentExtraItemAddress, offset: -LevelListAddress);
        }

        /// <summary>
        /// Reads consecutive 24-byte records until ReadCharacter returns null, leaving address on
        /// the first unread record: the terminator or a record of a later scene. Returns true only
        /// when that stop was the 0xFF 0xFF terminator, including when the table starts with it.
        /// </summary>
        private bool ReadEnemiesChunk(
            RomExtract.BinaryReaderBigEndian reader,
            ref int address,
            List<CharacterLoadcueData> enemiesList,
            int offset = 0 )
        {
            var result = false;
            for (CharacterLoadcueData character; (character = ReadCharacter(reader, address, out result, offset)) != null; address += 24)
                enemiesList.Add(character);
            return result;
        }

        /// <summary>
        /// Same as ReadEnemiesChunk for 18-byte item records, filtered against currentSceneId and
        /// with no name pointers to rebase.
        /// </summary>
        private bool ReadItemsChunk(RomExtract.BinaryReaderBigEndian reader, ref int address,
            List<ItemLoadcueData> itemsList)
        {
            var result = false;
            for (ItemLoadcueData item; (item = ReadItem(reader, address, currentSceneId, out result)) != null; address += 18)
                itemsList.Add(item);
            return result;
        }

        /// <summary>
        /// willReadMore controls whether the scene and level counters move after this read;
        /// hasMoreScenes set to false forces a level change.
        /// </summary>
        public SceneLoadcuesData ReadNext(
            BinaryReaderBigEndian reader, bool willReadMore,
            RomExtract.BinaryReaderBigEndian extraReader, bool hasMoreScenes)
        {
            var enemy1List     = new List<CharacterLoadcueData>();
            var enemy2List     = new List<CharacterLoadcueData>();
            var itemsList      = new List<ItemLoadcueData>();
            var extraEnemy1List= new List<CharacterLoadcueData>();
            var extraEnemy2List= new List<CharacterLoadcueData>();
            var extraItemsList = new List<ItemLoadcueData>();

            // For bools, &= evaluates its right side every time, so all six tables are read even
            // after one returns false; ended stays true only if every table hit its terminator.
            var ended = ReadEnemiesChunk(reader, ref currentEnemy1Address, enemy1List);
            ended &= ReadEnemiesChunk(reader, ref currentEnemy2Address, enemy2List);
            ended &= ReadItemsChunk(reader, ref currentItemAddress, itemsList);

            ended &= ReadEnemiesChunk(extraReader, ref currentExtraEnemy1Address, extraEnemy1List, offset: -LevelListAddress);
            ended &= ReadEnemiesChunk(extraReader, ref currentExtraEnemy2Address, extraEnemy2List, offset: -LevelListAddress);
            ended &= ReadItemsChunk(extraReader, ref currentExtraItemAddress, extraItemsList);

            // Advance to next level when current level is complete
            if (willReadMore)
            {
                // With willReadMore false the counters stay put, even though the six cursors have
                // already moved past this scene's records.
                if (ended || !hasMoreScenes) AdvanceToNextLevel(reader, extraReader);
                else currentSceneId++;
            }

            var result = new SceneLoadcuesData
            {
                enemies1 = enemy1List.ToArray(),
                enemies2 = enemy2List.ToArray(),
                items = itemsList.ToArray(),
                extraEnemies1 = extraEnemy1List.ToArray(),
                extraEnemies2 = extraEnemy2List.ToArray(),
                extraItems = extraItemsList.ToArray()
            };
            return result;
        }

        /// <summary>
        /// Decodes one enemy record at address. Returns null when it reaches the end or a later
        /// scene; ended is set before the scene filter.
        /// </summary>
        private CharacterLoadcueData ReadCharacter(RomExtract.BinaryReaderBigEndian reader, int address, out bool ended, int offset )
        {
            reader.BaseStream.Seek(address, SeekOrigin.Begin);

            int entityId = reader.ReadUInt8();
            int levelId = reader.ReadUInt8();

            // Only two 0xFF bytes together end a table; a single 0xFF is a normal value.
            ended = entityId == 0xFF && levelId == 0xFF;
            // A record of a later scene gives null with ended false, so the chunk stops and the
            // next ReadNext resumes on this record. Example: scene byte 0x06 belongs to scene 3.
            if (ended || levelId / 2 > currentSceneId )  return null;

            // Ids are stored doubled: a raw byte 0x32 becomes entity 0x19.
            entityId /= 2;

            var result = new CharacterLoadcueData();

            result.pack = ContentPacks.OriginalPackHash;
            result.entityId = entityId;
            result.triggerType = reader.ReadInt8();
            // Bits 4-6 give the minimum difficulty and bits 0-2 the trigger type. Example: 0x35
            // gives difficulty 3 and trigger 5. Masking still works when the signed read is
            // negative.
            result.minimumDifficulty = (result.triggerType >> 4) & 0b111;
            result.triggerType = result.triggerType & 0b111;
            var attitudePalette = reader.ReadInt8();
            result.enemyAgressiveness = attitudePalette & 0b1111;
            result.paletteLine = (attitudePalette >> 4) & 0b11;
            // Only bit 7 of this byte is used here.
            var bossSlotDropType = reader.ReadInt8();
            result.useBossSlot = ((bossSlotDropType >> 7) & 0b1) == 1;
            result.introductionType = reader.ReadUInt8();
            // Bit 7 of the introduction byte is the biker weapon flag; the high nibble is moved
            // down one bit into ninjaHookHeight, e.g. 0x30 gives 0x18.
            result.bikerWeaponFlag = ((result.introductionType >> 7) & 0b1) == 1;
            result.ninjaHookHeight = (result.introductionType & 0xF0) >> 1; // Not clean, we should divide this by 16 and then multiply it by 16 to get the real height output
            result.introductionType = result.introductionType & 0b1111; // High nibble is for something else
            result.triggerArgument = reader.ReadUInt16();

            // Two signed 16-bit words, read as x and then y.
            result.position_A_C = new IntVector2Model(reader.ReadInt16(), reader.ReadInt16());
            result.health = reader.ReadInt8();
            result.collisionBox_3_4_5.rect.width = reader.ReadInt8();
            result.collisionBox_3_4_5.rect.height = reader.ReadInt8();
            // Centres the box horizontally, e.g. width 30 gives x -15.
            result.collisionBox_3_4_5.rect.x = -result.collisionBox_3_4_5.rect.width / 2;
            result.collisionBox_3_4_5.depth = reader.ReadInt8();
            // The score is held as decimal digits in hex nibbles. Shifting by 4 and printing in
            // hex yields those digits as text: 0x0150 becomes 0x1500, then "1500", then 1500. A
            // nibble above 9 would make int.Parse throw a FormatException.
            var xp = (reader.ReadUInt16() << 4);
            var xpStr = xp.ToString("X");
            result.deathScore = int.Parse(xpStr);

            // An absolute pointer to an 8-byte name, rebased like the table pointers.
            var nameAddress = reader.ReadInt32() + offset;
            result.displayName = ReadName(reader.BaseStream, nameAddress);


            // Hard coded fix to certain enemies that should dislay the palette line 1
            if (result.paletteLine == 0)
            {
                // entityId is already halved here, so 0x06 matches a raw byte 0x0C.
                if (result.useBossSlot || entityId == 0x06 || entityId == 0x07 ||
                    entityId == 0x11 || entityId == 0x12 || entityId == 0x13 ||
                    entityId == 0x18 || entityId == 0x25)
                {
                    result.paletteLine = 1;
                }
            }

            // Boxer we change it to palette line 0 that has his white/black face instead of the red one like the original game
            if (entityId == 0x19)
            {
                result.paletteLine = 0;
                // The y shift of 10 is applied together with the palette change, as is also done
                // for 0x18.
                result.position_A_C.y += 10;
            }

            // This is better solved with layers but for now, since we don't have layers, we are offseting the enemy
            if (entityId == 0x18)
            {
                result.position_A_C.y += 10;
            }


            if (entityId == 0x1d)
            {
                result.paletteLine = 2;
            }

            // Second mission's stage 9's last enemy wave shows up at
            // a different point with trigger type 3
            if (currentLevelId == 6 && currentSceneId == 8 && result.triggerType == 3)
            {
                // These overrides depend on currentLevelId and currentSceneId, which are only
                // right when scenes are read in order.
                result.triggerArgument = 512;
            }

            // Third mission's stage 5's battle with the dread pirates
            // shows up at a different point with trigger tipe 3
            if (currentLevelId == 7 && currentSceneId == 4 && result.triggerType == 3)
            {
                result.triggerArgument = 192;
            }

            return result;
        }

        /// <summary>
        /// Works like ReadCharacter but takes the scene to filter on as a parameter, since it is
        /// static.
        /// </summary>
        static ItemLoadcueData ReadItem(BinaryReaderBigEndian reader, int address, int expectedSceneId, out bool ended)
        {
            reader.BaseStream.Seek(address, SeekOrigin.Begin);

            int entityId = reader.ReadUInt8();
            int levelId = reader.ReadUInt8();

            ended = entityId == 0xFF && levelId == 0xFF;
            if (ended || levelId/2 > expectedSceneId)  return null;

            entityId /= 2;

            var result = new ItemLoadcueData();
            result.pack = ContentPacks.OriginalPackHash;
            result.entityId = entityId;
            result.status_2 = reader.ReadInt8();
            result.collisionBox_3_4_5.rect.width = reader.ReadInt8();
            result.collisionBox_3_4_5.rect.height = reader.ReadInt8();
            result.collisionBox_3_4_5.rect.x = -result.collisionBox_3_4_5.rect.width / 2;
            result.collisionBox_3_4_5.depth = reader.ReadInt8();
            result.animation_6 = reader.ReadInt8();
            result.mode_7 = reader.ReadInt8();
            result.height_8 = reader.ReadUInt16();
            result.position_A_C = new IntVector2Model(reader.ReadInt16(), reader.ReadInt16());
            var attribute = reader.ReadUInt16();
            // Bits 13-14 of the attribute word are the palette line, e.g. 0x4000 gives 2.
            result.paletteLine_E = (attribute >> 13) & 0b11;
            // A signed read, so a raw 0xFF is -1 and means no contained item; 0x80 still holds
            // item 0 with the two-player flag set.
            var item = reader.ReadInt8();

            if (item != -1)
            {
                var itemId = item & 0b01111111;
                result.containedItemPack = ContentPacks.OriginalPackHash;

                // The low 7 bits index weapons first and goodies after them. An id below
                // ContainerableWeaponsCount maps to ContainerableWeaponsBaseId + id.
                // ContainerableWeaponsCount + 2 maps to ContainerableGoodiesBaseId + 2.
                if (itemId >= RomGuide.ContainerableWeaponsCount)
                    itemId += RomGuide.ContainerableGoodiesBaseId - RomGuide.ContainerableWeaponsCount;
                else
                    itemId += RomGuide.ContainerableWeaponsBaseId;

                result.containedItemEntityId_10 = itemId;
                result.insideForTwoPlayersOnly_10_b7 = ((item >> 7) & 1) == 1;
            }

            return result;
        }

        /// <summary>
        /// Always returns exactly 8 characters with no end marker, keeping any padding bytes as
        /// mapped characters.
        /// </summary>
        static string ReadName(Stream stream, int address)
        {
            const int nameSize = 8;
            stream.Seek(address, SeekOrigin.Begin);
            var txt = new char[nameSize];

            for (int c = 0; c < nameSize; c++)
            {
                var chr = stream.ReadByte();
                switch (chr)
                {
                    // Here we basically search for special characters
                    // At this scope, we don't have to worry about the characters
                    // that varies between 48 and 70, those are quite simple to convert
                    // and don't have a special pixel icon that varies, like hyphen.
                    case 0x40: // (C)
                        txt[c] = '©';
                        break;
                    case 0x20:
                        txt[c] = ' ';
                        break;
                    case 0x21:
                        txt[c] = '!';
                        break;
                    case 0x22:
                        txt[c] = '"';
                        break;
                    case 0x2C:
                        txt[c] = ',';
                        break;
                    case 0x2E:
                        txt[c] = '.';
                        break;
                    case 0x2F:
                        txt[c] = '/';
                        break;
                    case 0x3A:
                        txt[c] = '*';
                        break;
                    case 0x3F:
                        txt[c] = '?';
                        break;
                    case 0x28:
                        txt[c] = '(';
                        break;
                    case 0x29:
                        txt[c] = ')';
                        break;
                    case 0x27:
                        txt[c] = '\'';
                        break;
                    default:
                    {
                        if (chr >= 0x30 && chr <= 0x39) // Numbers from 0-9
                        {
                            txt[c] = (char)('0' + (chr - 0x30));
                        }
                        else
                        {
                            // Letters are laid out like ASCII, so 0x41 gives 'A' and 0x4A gives
                            // 'J'.
                            txt[c] = (char)('A' + (chr - 0x41));
                        }
                        break;
                    }
                }
            }

            return new string(txt);
        }

        /// <summary>
        /// The rom skips offset 4 of each beat 'em up enemies at scene 7 when playing the game = 1
        /// It is likely a bug because we don't have this instruction in the debug mode = 3
        /// </summary>
        public void AdvanceStage8Enemies(BinaryReader reader)
        {
            // Only the first original enemy cursor moves, by 2 bytes; the second enemy table, the
            // items and every extra cursor stay where they are.
            currentEnemy1Address += 2;
        }
    }
}
