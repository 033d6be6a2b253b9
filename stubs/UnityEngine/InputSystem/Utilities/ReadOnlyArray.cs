// Stand-in for UnityEngine.InputSystem.Utilities.ReadOnlyArray<TValue> (Input System package):
// a read-only view over an array, as returned by InputSystem.devices and InputDevice.allControls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// Wraps the given array without copying it; a null array gives Count 0, IndexOf -1 and an
    /// empty enumeration.
    /// </summary>
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array?.Length ?? 0;

        public TValue this[int index] => m_Array[index];

        public int IndexOf(Predicate<TValue> predicate)
        {
            return m_Array == null ? -1 : Array.FindIndex(m_Array, predicate);
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return ((IEnumerable<TValue>)(m_Array ?? Array.Empty<TValue>())).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
