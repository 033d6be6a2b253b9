/*
 * Completes after a set number of Check calls, and Reset restarts the count. With
 * dependingOnDifficulty, the target is multiplied by difficulty + 1 and raised by half again from
 * difficulty 12; e.g. target 10 at difficulty 12 gives 130 + 65 = 195.
 */
namespace Sor2NewEra.Gameplay
{
	public class CounterAchievementProgress : AchievementProgress
	{
		public CounterAchievementProgress(int targetValue, bool dependingOnDifficulty = true)
		{
			currentValue = 0;

			// Extra Points for hard difficulties.
			this.targetValue = targetValue;
			if (dependingOnDifficulty)
			{
				this.targetValue *= GameSessionConfiguration.difficulty + 1;
				if (GameSessionConfiguration.difficulty >= 12)
				{
					this.targetValue += this.targetValue / 2;
				}
			}
		}

		private int currentValue;
		private int targetValue;

		public override bool Check()
		{
			return (++currentValue) >= targetValue;
		}

		public override void Reset()
		{
			currentValue = 0;
		}
	}
}
