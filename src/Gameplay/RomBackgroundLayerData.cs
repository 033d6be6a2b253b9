/*
 * Holds a fixed table of background layer settings for every level and scene, and hands one
 * scene's layer list to callers through Get. The named z-order constants at the top supply the
 * depths most layers use. The private static fields hold layers that several scenes list.
 * scenesData nests everything as level, then scene, then layer. Static field initializers run in
 * textual order, so the shared layer fields must stay above scenesData, or scenesData would read
 * their default values instead.
 */
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Every member is static, so the table is built once, before its first use, and is reached
	/// only through Get or the public constants.
	/// </summary>
	public static class RomBackgroundLayerData
	{
		public const int SpriteBackMidZOrder = -51052544;

		/// <summary>
		/// The largest of the named depths. The skyline, sea and far background layers use it. The
		/// stage 4C side pieces use the literal 10.110001, just past it.
		/// </summary>
		public const float BottomZOrder = 10.1f;

		/// <summary>
		/// This is the int 10, so it also stands in for the number 10 inside several planesIndexes,
		/// validLinesInMappings and planesIndexesRowLimit values below. Changing it would alter
		/// those arrays as well as any depth that uses it.
		/// </summary>
		public const int BackMidleZOrder = 10;

		/// <summary>
		/// Lies between BackZOrder (9.9) and 10. Only the last stage 7B scene uses it, in place of
		/// the 10f that its sibling scenes give their Background layer.
		/// </summary>
		public const float BackerZOrder = 9.95f;

		/// <summary>
		/// The depth that most quake-reacting backgrounds and the elevator foregrounds use. The
		/// literal 9.91 on the stage 7B extra foregrounds sits just above it.
		/// </summary>
		public const float BackZOrder = 9.9f;

		/// <summary>
		/// Many layers write the literal -6f instead of this constant, so changing it does not move
		/// them; each would have to be edited by hand.
		/// </summary>
		public const float FrontZOrder = -6f;

		/// <summary>
		/// Numerically just below FrontZOrder. The third level's Foreground and Fog layers use it,
		/// so they stay apart from the -6f layers in the same scene.
		/// </summary>
		public const float TopZOrder = -6.1f;

		public const float AboveWorldFadeZOrder = -8f;

		/// <summary>
		/// Shared by scenesData[3][0] and [3][1]. Its parallax x of 0.125 is the smallest nonzero
		/// horizontal factor in the table.
		/// </summary>
		private static SceneBackgroundLayerData stage4A_Skyline = new SceneBackgroundLayerData
		{
			layerName = "Skyline",
			zOrder = BottomZOrder,
			parallax = new Vector2(0.125f, 1f),
			planesIndexes = new int[2] { 0, 1 }
		};

		/// <summary>
		/// Listed first in each of the six identical stage 4C scenes, scenesData[3][5] through
		/// [3][10]. Its four entries are the pair 2, 3 written twice, with a row limit of 2 and the
		/// Stage4Elevator update type.
		/// </summary>
		private static SceneBackgroundLayerData stage4C_Background = new SceneBackgroundLayerData
		{
			layerName = "Background",
			zOrder = BottomZOrder,
			planesIndexesRowLimit = 2,
			updateType = LayerUpdateType.Stage4Elevator,
			planesIndexes = new int[4] { 2, 3, 2, 3 }
		};

		/// <summary>
		/// The left and right extra pieces differ only in layerName and in the sign of
		/// positionOffset.x (-152 against 152). Both share y 21, row limit 1, three copies of plane
		/// 2, and the Stage4Elevator update type used by stage4C_Background.
		/// </summary>
		private static SceneBackgroundLayerData stage4C_ExtraBackground_Left = new SceneBackgroundLayerData
		{
			layerName = "Background (extra left)",
			zOrder = 10.110001f,
			planesIndexesRowLimit = 1,
			updateType = LayerUpdateType.Stage4Elevator,
			positionOffset = new Vector2(-152f, 21f),
			planesIndexes = new int[3] { 2, 2, 2 }
		};

		/// <summary>
		/// Identical to the left piece except for the positive x offset, so a change to one usually
		/// belongs in both.
		/// </summary>
		private static SceneBackgroundLayerData stage4C_ExtraBackground_Right = new SceneBackgroundLayerData
		{
			layerName = "Background (extra right)",
			zOrder = 10.110001f,
			planesIndexesRowLimit = 1,
			updateType = LayerUpdateType.Stage4Elevator,
			positionOffset = new Vector2(152f, 21f),
			planesIndexes = new int[3] { 2, 2, 2 }
		};

		/// <summary>
		/// The only stage 4C layer that sets reactToQuakeEffect. It uses planes 0 and 1 at
		/// BackZOrder, while the three pieces above use planes 2 and 3 at depths of 10.1 or more.
		/// </summary>
		private static SceneBackgroundLayerData stage4C_Foreground = new SceneBackgroundLayerData
		{
			layerName = "Foreground",
			zOrder = BackZOrder,
			reactToQuakeEffect = true,
			planesIndexes = new int[2] { 0, 1 }
		};

		private static SceneBackgroundLayerData stage5_Skyline = new SceneBackgroundLayerData
		{
			layerName = "Skyline",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0f, 0f),
			validLinesInMappings = new int[13]
			{
				19, 20, 21, 22, 23, 24, 25, 26, 27, 28,
				29, 30, 31
			},
			planesIndexes = new int[2]
		};

		private static SceneBackgroundLayerData stage5_Sea_1 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-140f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 10 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_2 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-130f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 11 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_3 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-120f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 12 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_4 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-110f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 13 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_5 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-100f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 14 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_6 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-90f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 15 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_7 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-80f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 16 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_8 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-70f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 17 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage5_Sea_9 = new SceneBackgroundLayerData
		{
			layerName = "Sea",
			updateType = LayerUpdateType.AntiCameraY,
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-60f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 18 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage7A_Background = new SceneBackgroundLayerData
		{
			layerName = "Background",
			zOrder = BottomZOrder,
			parallax = new Vector2(0.5f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[8] { 14, 15, 20, 22, 23, 24, 25, 26 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage7A_BackTreadmill = new SceneBackgroundLayerData
		{
			layerName = "Back treadmill",
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-30f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[1] { 21 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage7A_FrontTreadmill = new SceneBackgroundLayerData
		{
			layerName = "Front treadmill",
			zOrder = BottomZOrder,
			parallax = new Vector2(0.75f, 0f),
			autoScroll = new Vector2(-60f, 0f),
			scrollLoopLimits = new Vector2(256f, 0f),
			validLinesInMappings = new int[4] { 16, 17, 18, 19 },
			planesIndexes = new int[3]
		};

		private static SceneBackgroundLayerData stage7B_Skyline = new SceneBackgroundLayerData
		{
			layerName = "Skyline",
			zOrder = BottomZOrder,
			parallax = new Vector2(0f, 0f),
			validLinesInMappings = new int[8] { 12, 13, 14, 15, 16, 17, 18, 19 },
			planesIndexes = new int[2]
		};

		private static SceneBackgroundLayerData stage7B_Foreground = new SceneBackgroundLayerData
		{
			layerName = "Foreground",
			zOrder = BackZOrder,
			parallax = new Vector2(0f, 0f),
			staticParallaxType = StaticParallaxType.Stage7Elevator,
			positionOffset = new Vector2(0f, 0f),
			validLinesInMappings = new int[12]
			{
				0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
				10, 11
			},
			reactToQuakeEffect = true,
			planesIndexes = new int[2] { 0, 1 }
		};

		/// <summary>
		/// Depth 9.91 places it between BackZOrder 9.9 and BackerZOrder 9.95. planesIndexes = new
		/// int[1] is the single plane 0.
		/// </summary>
		private static SceneBackgroundLayerData stage7B_Extra_Foreground_1 = new SceneBackgroundLayerData
		{
			layerName = "Foreground (extra 1)",
			zOrder = 9.91f,
			parallax = new Vector2(0f, 0f),
			staticParallaxType = StaticParallaxType.Stage7Elevator,
			positionOffset = new Vector2(-120f, 0f),
			validLinesInMappings = new int[11]
			{
				0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
				10
			},
			reactToQuakeEffect = true,
			planesIndexes = new int[1]
		};

		private static SceneBackgroundLayerData stage7B_Extra_Foreground_2 = new SceneBackgroundLayerData
		{
			layerName = "Foreground (extra 2)",
			zOrder = 9.91f,
			parallax = new Vector2(0f, 0f),
			staticParallaxType = StaticParallaxType.Stage7Elevator,
			positionOffset = new Vector2(-128f, 0f),
			validLinesInMappings = new int[1] { 11 },
			reactToQuakeEffect = true,
			planesIndexes = new int[1]
		};

		private static SceneBackgroundLayerData stage8_ElevatorSkyline = new SceneBackgroundLayerData
		{
			layerName = "Skyline",
			zOrder = BottomZOrder,
			parallax = new Vector2(0f, 0f),
			staticParallaxType = StaticParallaxType.Skyline,
			validLinesInMappings = new int[13]
			{
				8, 9, 10, 11, 12, 13, 14, 15, 16, 17,
				18, 19, 20
			},
			positionOffset = new Vector2(-96f, 0f),
			reactToQuakeEffect = true,
			planesIndexes = new int[2] { 0, 1 }
		};

		/// <summary>
		/// Sets no parallax, so it keeps whatever default SceneBackgroundLayerData gives that
		/// field, unlike the skyline and background it is listed with.
		/// </summary>
		private static SceneBackgroundLayerData stage8_ElevatorForeground = new SceneBackgroundLayerData
		{
			layerName = "Foreground",
			zOrder = BackZOrder,
			validLinesInMappings = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 },
			reactToQuakeEffect = true,
			planesIndexes = new int[2] { 0, 1 }
		};

		/// <summary>
		/// Eight plane indexes with a row limit of 2, in the order 6, 7, 8, 9, 2, 3, 4, 5.
		/// scenesData[7][5] replaces this layer with one whose last six entries are -1, keeping
		/// only 6 and 7.
		/// </summary>
		private static SceneBackgroundLayerData stage8_ElevatorBackground = new SceneBackgroundLayerData
		{
			layerName = "Background",
			zOrder = 10f,
			parallax = new Vector2(1f, 0f),
			updateType = LayerUpdateType.Stage8Elevator,
			planesIndexesRowLimit = 2,
			planesIndexes = new int[8] { 6, 7, 8, 9, 2, 3, 4, 5 }
		};

		/// <summary>
		/// Indexed as [level][scene][layer]. Its 8 levels hold 7, 7, 9, 12, 6, 6, 10 and 6 scenes.
		/// Scenes that reuse shared fields still get their own array, so Get(3, 5) and Get(3, 6)
		/// return two arrays with the same four entries.
		/// </summary>
		private static readonly SceneBackgroundLayerData[][][] scenesData = new SceneBackgroundLayerData[8][][]
		{
			new SceneBackgroundLayerData[7][]
			{
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Level 0, scene 0: a quake-reacting background on planes 4 to 6, plus a
						// foreground at parallax (2, 1) whose planes repeat 0, 1.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 4, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						parallax = new Vector2(2f, 1f),
						planesIndexes = new int[4] { 0, 1, 0, 1 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Twelve entries with a row limit of 6. The BackMidleZOrder entry
						// contributes the value 10, so the list reads -1, 5, 6, 8, 9, 12, -1, -1,
						// 7, 10, 11, 13.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 6,
						reactToQuakeEffect = true,
						planesIndexes = new int[12]
						{
							-1, 5, 6, 8, 9, 12, -1, -1, 7, BackMidleZOrder,
							11, 13
						}
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						parallax = new Vector2(2f, 1f),
						planesIndexes = new int[4] { -1, -1, 0, 1 }
					}
				},
				new SceneBackgroundLayerData[1]
				{
					new SceneBackgroundLayerData
					{
						// A single layer with 20 entries and a row limit of 10, again through
						// BackMidleZOrder. Only the last six are non-negative: 11, 13, 14, 14, 15,
						// 16, with plane 14 listed twice.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = BackMidleZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[20]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, -1, -1, -1, 11, 13, 14, 14, 15, 16
						}
					}
				},
				new SceneBackgroundLayerData[1]
				{
					new SceneBackgroundLayerData
					{
						// 24 entries with a row limit of 12. The first 19 are -1 and the last five
						// are 14 to 18 in order.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 12,
						reactToQuakeEffect = true,
						planesIndexes = new int[24]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, -1, -1, -1, -1, -1, -1, -1, -1, 14,
							15, 16, 17, 18
						}
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// This foreground uses parallax 1.25 instead of the 2 used in scenes 0 and
						// 1, and sets IgnoreDefaultPalette. Its plane 1 appears twice.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						parallax = new Vector2(1.25f, 1f),
						priorityType = PriorityFlagType.IgnoreDefaultPalette,
						planesIndexes = new int[3] { 0, 1, 1 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Same two-layer shape as scene 4. The background ends in BackMidleZOrder,
						// so it reads -1, 6, 7, 8, 9, 10.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { -1, 6, 7, 8, 9, BackMidleZOrder }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						parallax = new Vector2(1.25f, 1f),
						priorityType = PriorityFlagType.IgnoreDefaultPalette,
						planesIndexes = new int[7] { -1, 1, 1, -1, 2, 3, 4 }
					}
				},
				new SceneBackgroundLayerData[4]
				{
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[2] { 2, 3 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Rain",
						zOrder = -6f,
						parallax = new Vector2(0.5f, 1f),
						validLinesInMappings = new int[27]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26
						},
						updateType = LayerUpdateType.BackyardRain,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[4] { 0, 1, 0, 1 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Top Rain",
						zOrder = -6f,
						parallax = new Vector2(0.5f, 1f),
						validLinesInMappings = new int[5] { 27, 28, 29, 30, 31 },
						updateType = LayerUpdateType.BackyardRain,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[4] { 0, 1, 0, 1 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Rain Splashes",
						zOrder = BackZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.BackyardRain,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[4] { 0, 1, 0, 1 }
					}
				}
			},
			new SceneBackgroundLayerData[7][]
			{
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Second level: the first four scenes pair a quake-reacting Background at
						// BackZOrder with a Landscape at BottomZOrder and parallax (0.25, 1). Both
						// cycle a few planes, here 2, 3, 2 and 0, 1, 0.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 2, 3, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Landscape",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 1f),
						planesIndexes = new int[3] { 0, 1, 0 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Six background entries: -1, then 3, 2, 2, 3, 2. The landscape is the
						// same as in scene 0.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { -1, 3, 2, 2, 3, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Landscape",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 1f),
						planesIndexes = new int[3] { 0, 1, 0 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// The background grows to ten entries with four leading -1 values. The
						// landscape now starts with -1 too, as -1, 1, 0, 1.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[10] { -1, -1, -1, -1, 3, 2, 3, 4, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Landscape",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 1f),
						planesIndexes = new int[4] { -1, 1, 0, 1 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Seven leading -1 entries followed by planes 4 through 8. The landscape
						// is identical to scene 2's.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[12]
						{
							-1, -1, -1, -1, -1, -1, -1, 4, 5, 6,
							7, 8
						}
					},
					new SceneBackgroundLayerData
					{
						layerName = "Landscape",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 1f),
						planesIndexes = new int[4] { -1, 1, 0, 1 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Scene 4 has no landscape. The Foreground is set at 10f on planes 0 and
						// 2. The Broken Door layer, offset 224 on y and driven by TruckBrokenDoor,
						// lists -1 and then plane 3.
						layerName = "Foreground",
						zOrder = 10f,
						reactToQuakeEffect = true,
						planesIndexes = new int[2] { 0, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Broken Door",
						zOrder = BackZOrder,
						positionOffset = new Vector2(0f, 224f),
						updateType = LayerUpdateType.TruckBrokenDoor,
						reactToQuakeEffect = true,
						planesIndexes = new int[2] { -1, 3 }
					}
				},
				new SceneBackgroundLayerData[4]
				{
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = BackZOrder,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Truck",
						zOrder = -6f,
						priorityType = PriorityFlagType.OnlyPrioritary,
						reactToQuakeEffect = true,
						planesIndexes = new int[1]
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 1f),
						validLinesInMappings = new int[22]
						{
							BackMidleZOrder, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26, 27, 28, 29,
							30, 31
						},
						planesIndexes = new int[3] { 5, 6, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Waving Background",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.SmallWaveEffect,
						validLinesInMappings = new int[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
						planesIndexes = new int[3] { 5, 6, 5 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Same far-layer split as scene 5, but with four entries 5, 6, 5, 6, and
						// one Background at BackZOrder in place of the Foreground and Truck pair.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[5] { -1, 1, 2, 3, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 1f),
						validLinesInMappings = new int[22]
						{
							BackMidleZOrder, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26, 27, 28, 29,
							30, 31
						},
						planesIndexes = new int[4] { 5, 6, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Waving Background",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.SmallWaveEffect,
						validLinesInMappings = new int[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
						planesIndexes = new int[4] { 5, 6, 5, 6 }
					}
				}
			},
			new SceneBackgroundLayerData[9][]
			{
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Third level: several scenes list the same planes twice, once with
						// OnlyNonPrioritary at BackZOrder and once with OnlyPrioritary at -6f.
						// Here the prioritary copy, Background Entrance, keeps only the third
						// entry, plane 2. The foreground uses TopZOrder and half parallax.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[3] { 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Entrance",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[3] { -1, -1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = TopZOrder,
						parallax = new Vector2(0.5f, 1f),
						planesIndexes = new int[3] { 3, 4, 3 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Both layers set a row limit of 3. The foreground's five entries end with
						// 10 (through BackMidleZOrder) and 11.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 3,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { 0, 1, 2, 3, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexesRowLimit = 3,
						planesIndexes = new int[5] { -1, -1, -1, BackMidleZOrder, 11 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// The non-prioritary and prioritary layers use the same planes 6 and 7 and
						// differ only in name, priority flag and depth. The TopZOrder Foreground
						// uses 14 and 15.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[2] { 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Prioritary",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[2] { 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = TopZOrder,
						planesIndexes = new int[2] { 14, 15 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Same shape as scene 2, with planes 8 and 9 for the split pair and 12 and
						// 13 for the foreground.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[2] { 8, 9 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Prioritary",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[2] { 8, 9 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = TopZOrder,
						planesIndexes = new int[2] { 12, 13 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// The Landscape has zero parallax, the SwingingBoat update type and an x
						// offset of -256, cycling planes 4, 3, 4.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Landscape",
						zOrder = BottomZOrder,
						parallax = Vector2.zero,
						updateType = LayerUpdateType.SwingingBoat,
						positionOffset = new Vector2(-256f, 0f),
						planesIndexes = new int[3] { 4, 3, 4 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Mirrors scene 0 with planes 5–7. The entrance layer again keeps only its
						// last entry.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[3] { 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Entrance",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[3] { -1, -1, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = TopZOrder,
						parallax = new Vector2(0.5f, 1f),
						planesIndexes = new int[3] { 3, 4, 3 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Fog uses WaveEffect at TopZOrder with an x offset of -256 and planes 9,
						// 8, 9, 8. Scenes 7 and 8 drop the offset and start their cycle at 8.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[3] { 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Prioritary",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[3] { 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Fog",
						zOrder = TopZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.WaveEffect,
						positionOffset = new Vector2(-256f, 0f),
						planesIndexes = new int[4] { 9, 8, 9, 8 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// The two priority layers carry identical seven-entry lists: -1, then
						// planes 1 to 6.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[7] { -1, 1, 2, 3, 4, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Prioritary",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[7] { -1, 1, 2, 3, 4, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Fog",
						zOrder = TopZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.WaveEffect,
						planesIndexes = new int[4] { 8, 9, 8, 9 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Four leading -1 entries and then planes 4–7 in both priority layers. The
						// fog list opens with two -1 entries before 8, 9, 8.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyNonPrioritary,
						planesIndexes = new int[8] { -1, -1, -1, -1, 4, 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background Prioritary",
						zOrder = -6f,
						reactToQuakeEffect = true,
						priorityType = PriorityFlagType.OnlyPrioritary,
						planesIndexes = new int[8] { -1, -1, -1, -1, 4, 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Fog",
						zOrder = TopZOrder,
						parallax = new Vector2(0.5f, 1f),
						updateType = LayerUpdateType.WaveEffect,
						planesIndexes = new int[5] { -1, -1, 8, 9, 8 }
					}
				}
			},
			new SceneBackgroundLayerData[12][]
			{
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Fourth level: scenes 0 and 1 pair their own Background with the shared
						// stage4A_Skyline.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 2, 3, 4 }
					},
					stage4A_Skyline
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Six entries: -1, then 3, 4, 3, 4, 5.
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { -1, 3, 4, 3, 4, 5 }
					},
					stage4A_Skyline
				},
				new SceneBackgroundLayerData[5]
				{
					new SceneBackgroundLayerData
					{
						layerName = "Background (bottom)",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[13]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12
						},
						planesIndexes = new int[3] { 3, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 8)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.75f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 13 },
						planesIndexes = new int[3] { 3, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 9)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 14 },
						planesIndexes = new int[3] { 3, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (skyline)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[17]
						{
							15, 16, 17, 18, 19, 20, 21, 22, 23, 24,
							25, 26, 27, 28, 29, 30, 31
						},
						planesIndexes = new int[2] { 3, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Stadium Entrance",
						zOrder = BackZOrder,
						planesIndexes = new int[1]
					}
				},
				new SceneBackgroundLayerData[4]
				{
					new SceneBackgroundLayerData
					{
						// The same four line bands as scene 2, with plane lists of 6, 5, 4 and 3
						// entries and no entrance layer.
						layerName = "Background (bottom)",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[13]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12
						},
						planesIndexes = new int[6] { -1, 4, 5, 4, 5, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 8)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.75f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 13 },
						planesIndexes = new int[5] { -1, 4, 5, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 9)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 14 },
						planesIndexes = new int[4] { 3, 4, 5, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (skyline)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[17]
						{
							15, 16, 17, 18, 19, 20, 21, 22, 23, 24,
							25, 26, 27, 28, 29, 30, 31
						},
						planesIndexes = new int[3] { 3, 4, 5 }
					}
				},
				new SceneBackgroundLayerData[5]
				{
					new SceneBackgroundLayerData
					{
						// The bands again, but the bottom band now sets parallax (1, 0), and three
						// of the four bands use AntiCameraY; the line-14 band does not. The
						// entrance layer returns, with seven -1 entries before planes 1 and 2.
						layerName = "Background (bottom)",
						zOrder = BottomZOrder,
						parallax = new Vector2(1f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[13]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12
						},
						updateType = LayerUpdateType.AntiCameraY,
						planesIndexes = new int[9] { -1, -1, -1, -1, 5, 4, 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 8)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.75f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 13 },
						updateType = LayerUpdateType.AntiCameraY,
						planesIndexes = new int[7] { -1, -1, -1, 4, 5, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (line 9)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.5f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1] { 14 },
						planesIndexes = new int[5] { -1, -1, 5, 4, 5 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background (skyline)",
						zOrder = BottomZOrder,
						parallax = new Vector2(0.25f, 0f),
						reactToQuakeEffect = true,
						validLinesInMappings = new int[17]
						{
							15, 16, 17, 18, 19, 20, 21, 22, 23, 24,
							25, 26, 27, 28, 29, 30, 31
						},
						updateType = LayerUpdateType.AntiCameraY,
						planesIndexes = new int[4] { -1, 4, 5, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Stadium Entrance",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[9] { -1, -1, -1, -1, -1, -1, -1, 1, 2 }
					}
				},
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[4] { stage4C_Background, stage4C_ExtraBackground_Left, stage4C_ExtraBackground_Right, stage4C_Foreground },
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Last scene of the fourth level, after the six stage 4C copies at indexes
						// 5–10. Spectators uses the ArenaSpectators update at BottomZOrder, and
						// Arena lists plane 2 twice.
						layerName = "Spectators",
						zOrder = BottomZOrder,
						updateType = LayerUpdateType.ArenaSpectators,
						planesIndexes = new int[4] { 0, 1, 0, 1 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Arena",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[2] { 2, 2 }
					}
				}
			},
			new SceneBackgroundLayerData[6][]
			{
				new SceneBackgroundLayerData[5]
				{
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[27]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26
						},
						planesIndexes = new int[3] { 2, 3, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Door",
						zOrder = BackZOrder,
						planesIndexes = new int[3] { -1, -1, 1 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexes = new int[3]
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 2",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[5] { 27, 28, 29, 30, 31 },
						planesIndexes = new int[3] { 2, 3, 4 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 3",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[3] { 2, 3, 4 },
						positionOffset = new Vector2(0f, 256f)
					}
				},
				new SceneBackgroundLayerData[4]
				{
					new SceneBackgroundLayerData
					{
						// The same banding, with six-entry lists that start at -1. The plain
						// Foreground repeats plane 0 five times.
						layerName = "Background",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[27]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26
						},
						planesIndexes = new int[6] { -1, 3, 4, 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexes = new int[6] { -1, 0, 0, 0, 0, 0 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 2",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[5] { 27, 28, 29, 30, 31 },
						planesIndexes = new int[6] { -1, 3, 4, 5, 6, 7 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 3",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[6] { -1, 3, 4, 5, 6, 7 },
						positionOffset = new Vector2(0f, 256f)
					}
				},
				new SceneBackgroundLayerData[4]
				{
					new SceneBackgroundLayerData
					{
						// The plane lists read 8, 9, 10, with the 10 coming from BackMidleZOrder.
						// Scenes 3 to 5 after this list stage5_Skyline and the nine sea strips
						// before their own two Background layers.
						layerName = "Background",
						zOrder = BottomZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[27]
						{
							0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
							10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
							20, 21, 22, 23, 24, 25, 26
						},
						planesIndexes = new int[3] { 8, 9, BackMidleZOrder }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexes = new int[3]
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 2",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[5] { 27, 28, 29, 30, 31 },
						planesIndexes = new int[3] { 8, 9, BackMidleZOrder }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground 3",
						zOrder = -6f,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[3] { 8, 9, BackMidleZOrder },
						positionOffset = new Vector2(0f, 256f)
					}
				},
				new SceneBackgroundLayerData[12]
				{
					stage5_Skyline,
					stage5_Sea_1,
					stage5_Sea_2,
					stage5_Sea_3,
					stage5_Sea_4,
					stage5_Sea_5,
					stage5_Sea_6,
					stage5_Sea_7,
					stage5_Sea_8,
					stage5_Sea_9,
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 1, 2, 3 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background 2",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[3] { 1, 2, 3 },
						positionOffset = new Vector2(0f, 256f)
					}
				},
				new SceneBackgroundLayerData[12]
				{
					stage5_Skyline,
					stage5_Sea_1,
					stage5_Sea_2,
					stage5_Sea_3,
					stage5_Sea_4,
					stage5_Sea_5,
					stage5_Sea_6,
					stage5_Sea_7,
					stage5_Sea_8,
					stage5_Sea_9,
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { -1, 2, 3, 4, 5, 6 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background 2",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[6] { -1, 2, 3, 4, 5, 6 },
						positionOffset = new Vector2(0f, 256f)
					}
				},
				new SceneBackgroundLayerData[12]
				{
					stage5_Skyline,
					stage5_Sea_1,
					stage5_Sea_2,
					stage5_Sea_3,
					stage5_Sea_4,
					stage5_Sea_5,
					stage5_Sea_6,
					stage5_Sea_7,
					stage5_Sea_8,
					stage5_Sea_9,
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[9] { -1, -1, -1, -1, 5, 6, 7, 8, 9 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background 2",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						validLinesInMappings = new int[1],
						planesIndexes = new int[9] { -1, -1, -1, -1, 5, 6, 7, 8, 9 },
						positionOffset = new Vector2(0f, 256f)
					}
				}
			},
			new SceneBackgroundLayerData[6][]
			{
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						layerName = "Sea",
						zOrder = BottomZOrder,
						updateType = LayerUpdateType.SmallWaveEffect,
						positionOffset = new Vector2(-128f, 0f),
						validLinesInMappings = new int[13]
						{
							11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
							21, 22, 23
						},
						planesIndexes = new int[4]
					},
					new SceneBackgroundLayerData
					{
						layerName = "Sea Top",
						zOrder = BottomZOrder,
						validLinesInMappings = new int[8] { 24, 25, 26, 27, 28, 29, 30, 31 },
						planesIndexes = new int[3]
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 3, 3, 3 }
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// This sea drops the -128 offset. All three lists are six long and start
						// at -1.
						layerName = "Sea",
						zOrder = BottomZOrder,
						updateType = LayerUpdateType.SmallWaveEffect,
						validLinesInMappings = new int[13]
						{
							11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
							21, 22, 23
						},
						planesIndexes = new int[6] { -1, 0, 0, 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Sea Top",
						zOrder = BottomZOrder,
						validLinesInMappings = new int[8] { 24, 25, 26, 27, 28, 29, 30, 31 },
						planesIndexes = new int[6] { -1, 0, 0, 0, 1, 2 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[6] { -1, 3, 3, 3, 3, 4 }
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// The two layers' row limits differ, 5 and 8. The background's ten entries
						// are 2, 4, 6, 8, -1, 3, 5, 7, 9, 10: even planes, then odd.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 5,
						reactToQuakeEffect = true,
						planesIndexes = new int[10] { 2, 4, 6, 8, -1, 3, 5, 7, 9, BackMidleZOrder }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexesRowLimit = 8,
						parallax = new Vector2(2f, 1f),
						planesIndexes = new int[16]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, 0, 0, 0, 0, 0
						}
					}
				},
				new SceneBackgroundLayerData[2]
				{
					new SceneBackgroundLayerData
					{
						// Both lists hold a -2 entry, a separate value from the -1 entries around
						// it. The background ends with 10 twice through BackMidleZOrder, and the
						// foreground's row limit of 10 comes from it the same way.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 7,
						reactToQuakeEffect = true,
						planesIndexes = new int[13]
						{
							-1, -1, -1, -1, -1, -1, -2, -1, -1, 7,
							9, BackMidleZOrder, BackMidleZOrder
						}
					},
					new SceneBackgroundLayerData
					{
						layerName = "Foreground",
						zOrder = -6f,
						planesIndexesRowLimit = BackMidleZOrder,
						parallax = new Vector2(2f, 1f),
						planesIndexes = new int[19]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -2,
							-1, -1, -1, -1, -1, 0, 0, 0, 1
						}
					}
				},
				new SceneBackgroundLayerData[1]
				{
					new SceneBackgroundLayerData
					{
						// One layer with row limit 10 and -2 at index 9, as in scene 3's
						// foreground, then 10 three times and 11 twice.
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = BackMidleZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[19]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -2,
							-1, -1, -1, -1, BackMidleZOrder, BackMidleZOrder, BackMidleZOrder, 11, 11
						}
					}
				},
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Skyline uses the Skyline static parallax type on plane 14 twice. Fake
						// Background at 10f and Background at BackZOrder both have 24 entries and
						// row limit 12. The fake one holds only plane 11, in its last slot, where
						// the other holds 13.
						layerName = "Skyline",
						zOrder = BottomZOrder,
						parallax = new Vector2(0f, 0f),
						staticParallaxType = StaticParallaxType.Skyline,
						planesIndexes = new int[2] { 14, 14 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Fake Background",
						zOrder = 10f,
						planesIndexesRowLimit = 12,
						reactToQuakeEffect = true,
						planesIndexes = new int[24]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, -1, -1, 11
						}
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						planesIndexesRowLimit = 12,
						reactToQuakeEffect = true,
						planesIndexes = new int[24]
						{
							-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
							-1, -1, -1, -1, -1, -1, -1, -1, -1, 11,
							11, 11, 12, 13
						}
					}
				}
			},
			new SceneBackgroundLayerData[10][]
			{
				new SceneBackgroundLayerData[4] { stage7A_Background, stage7A_BackTreadmill, stage7A_FrontTreadmill, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = BackZOrder,
					reactToQuakeEffect = true,
					planesIndexes = new int[3] { 1, 2, 3 }
				} },
				new SceneBackgroundLayerData[4] { stage7A_Background, stage7A_BackTreadmill, stage7A_FrontTreadmill, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = BackZOrder,
					reactToQuakeEffect = true,
					planesIndexes = new int[6] { -1, 2, 3, 4, 5, 6 }
				} },
				new SceneBackgroundLayerData[4] { stage7A_Background, stage7A_BackTreadmill, stage7A_FrontTreadmill, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = BackZOrder,
					reactToQuakeEffect = true,
					planesIndexes = new int[9] { -1, -1, -1, -1, 5, 6, 7, 8, 9 }
				} },
				new SceneBackgroundLayerData[6] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
						-1, -1, -1, -1, -1, 7, 8, 9
					}
				}, new SceneBackgroundLayerData
				{
					layerName = "Background (extra)",
					zOrder = 10.01f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7ElevatorExtra,
					positionOffset = new Vector2(-128f, 0f),
					planesIndexesRowLimit = 1,
					planesIndexes = new int[6] { -1, -1, -1, -1, -1, 7 }
				} },
				new SceneBackgroundLayerData[6] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
						-1, -1, 4, 5, 6, 7, 8, 9
					}
				}, new SceneBackgroundLayerData
				{
					layerName = "Background (extra)",
					zOrder = 10.01f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7ElevatorExtra,
					positionOffset = new Vector2(-128f, 0f),
					planesIndexesRowLimit = 1,
					planesIndexes = new int[6] { -1, -1, -1, -1, 4, 7 }
				} },
				new SceneBackgroundLayerData[5] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, -1, -1, -1, -1, -1, -1, -1, -1, 4,
						2, 3, 4, 5, 6, -1, 8, 9
					}
				} },
				new SceneBackgroundLayerData[5] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, -1, -1, -1, -1, -1, -1, 14, 15, -1,
						2, 3, -1, 5, 6, -1, -1, -1
					}
				} },
				new SceneBackgroundLayerData[5] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, -1, -1, -1, 12, 13, -1, 14, 15, -1,
						2, 3, -1, -1, -1, -1, -1, -1
					}
				} },
				new SceneBackgroundLayerData[5] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = 10f,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, BackMidleZOrder, 11, -1, 12, 13, -1, 14, 15, -1,
						-1, -1, -1, -1, -1, -1, -1, -1
					}
				} },
				new SceneBackgroundLayerData[5] { stage7B_Skyline, stage7B_Foreground, stage7B_Extra_Foreground_1, stage7B_Extra_Foreground_2, new SceneBackgroundLayerData
				{
					layerName = "Background",
					zOrder = BackerZOrder,
					parallax = Vector2.zero,
					staticParallaxType = StaticParallaxType.Stage7Elevator,
					updateType = LayerUpdateType.Stage7Elevator,
					planesIndexesRowLimit = 3,
					planesIndexes = new int[18]
					{
						-1, BackMidleZOrder, 11, -1, 12, 13, -1, -1, -1, -1,
						-1, -1, -1, -1, -1, -1, -1, -1
					}
				} }
			},
			new SceneBackgroundLayerData[6][]
			{
				new SceneBackgroundLayerData[3]
				{
					new SceneBackgroundLayerData
					{
						// Last level, scene 0: two zero-parallax skylines, the second offset -192
						// and showing plane 0 only in its third entry, plus a background on planes
						// 2–4. Scenes 1–4 reuse the three stage8 elevator fields, and scene 5
						// swaps in a trimmed background.
						layerName = "Skyline",
						zOrder = BottomZOrder,
						parallax = Vector2.zero,
						planesIndexes = new int[2] { 0, 1 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Skyline 2",
						zOrder = BottomZOrder,
						parallax = Vector2.zero,
						positionOffset = new Vector2(-192f, 0f),
						planesIndexes = new int[3] { -1, -1, 0 }
					},
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = BackZOrder,
						reactToQuakeEffect = true,
						planesIndexes = new int[3] { 2, 3, 4 }
					}
				},
				new SceneBackgroundLayerData[3] { stage8_ElevatorSkyline, stage8_ElevatorForeground, stage8_ElevatorBackground },
				new SceneBackgroundLayerData[3] { stage8_ElevatorSkyline, stage8_ElevatorForeground, stage8_ElevatorBackground },
				new SceneBackgroundLayerData[3] { stage8_ElevatorSkyline, stage8_ElevatorForeground, stage8_ElevatorBackground },
				new SceneBackgroundLayerData[3] { stage8_ElevatorSkyline, stage8_ElevatorForeground, stage8_ElevatorBackground },
				new SceneBackgroundLayerData[3]
				{
					stage8_ElevatorSkyline,
					stage8_ElevatorForeground,
					new SceneBackgroundLayerData
					{
						layerName = "Background",
						zOrder = 10f,
						parallax = new Vector2(1f, 0f),
						updateType = LayerUpdateType.Stage8Elevator,
						planesIndexesRowLimit = 2,
						planesIndexes = new int[8] { 6, 7, -1, -1, -1, -1, -1, -1 }
					}
				}
			}
		};

		/// <summary>
		/// Returns one scene's layer list by plain array indexing, with level and scene both
		/// zero-based. For example, Get(3, 11) gives the fourth level's Spectators and Arena pair.
		/// No range check is made, so a level outside 0–7, or a scene past that level's count,
		/// throws IndexOutOfRangeException.
		/// </summary>
		public static SceneBackgroundLayerData[] Get(int level, int scene)
		{
			// The array returned is the table's own, not a copy. Writing an element through it
			// changes what later calls return for that scene.
			return scenesData[level][scene];
		}
	}
}
