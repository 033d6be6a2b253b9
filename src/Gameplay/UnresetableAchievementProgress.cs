/*
 * Check succeeds unless Reset was called since the previous Check; a failed Check clears that
 * mark.
 */
namespace Sor2NewEra.Gameplay
{
	public class UnresetableAchievementProgress : AchievementProgress
	{

		private bool wasReset;

		public override bool Check()
		{
			bool value = !wasReset;
			wasReset = false;
			return value;
		}

		public override void Reset()
		{
			wasReset = true;
		}

	}
}
