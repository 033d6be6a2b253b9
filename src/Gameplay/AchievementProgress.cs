/*
 * Overridable achievement check: passes by default, and reset does nothing.
 */
using UnityEngine;


namespace Sor2NewEra.Gameplay
{
    public class AchievementProgress
    {
        public virtual bool Check()
        {
            return true;
        }

        public virtual void Reset()
        {
        }
    }
}
