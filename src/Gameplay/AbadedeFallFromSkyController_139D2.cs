using UnityEngine;
using S16.MemoryMappedHardware;
using Sor2NewEra.Audio;
using Sor2NewEra.Models;
using Sor2NewEra.Physics;
using Sor2NewEra.Util;
using Sor2NewEra.MemoryMapped;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the drop-in entrance.
/// </summary>
public class AbadedeFallFromSkyController_139D2 : IEnemyMoveController {
}
}
