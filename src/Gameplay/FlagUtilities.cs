using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>Various extensions methods related to system flags</summary>
    public static class FlagUtilities
    {
        /// <summary>
        /// True only when every bit of statusValue is set in status. A zero statusValue therefore
        /// always gives true.
        /// </summary>
        static bool IsIntValue(int status, int statusValue)
        {
            return (status & statusValue) == statusValue;
        }

        /// <summary>
        /// Sets the bits of newValue when value is true and clears them otherwise. Bits outside
        /// newValue are left unchanged.
        /// </summary>
        static int GetIntValue(int status, int newValue, bool value)
        {
            if (value)
            {
                return status | newValue;
            }
            else
            {
                return status & ~newValue;
            }
        }

        /// <summary>
        /// Compares through Int32, so the enum's values must fit in an int.
        /// </summary>
        public static bool HasFlag<T>(this T status, T flag) where T : struct, IConvertible
        {
            return IsIntValue(Convert.ToInt32(status), Convert.ToInt32(flag));
        }

        /// <summary>
        /// Takes flags by ref, so the caller's variable is updated. The int result is boxed and
        /// cast back to T.
        /// </summary>
        public static void SetFlag<T>(this ref T flags, T flag, bool status = true) where T : struct, IConvertible
        {
            flags = (T)(object)GetIntValue(Convert.ToInt32(flags), Convert.ToInt32(flag), status);
        }
        
        /// <summary>
        /// For a flag with several bits, a partly set value counts as not set, so toggling sets all
        /// of its bits.
        /// </summary>
        public static void ToggleFlag<T>(this ref T status, T flag)  where T : struct, IConvertible
        {
            status.SetFlag(flag, !status.HasFlag(flag));
        }
    }
}
