// Stands in for Photon Fusion 1.x's simulation and network behaviours: the spawned object and its behaviour, the
// attributes of networked properties and the argument of their change callbacks.
using System;
using UnityEngine;

namespace Fusion
{
    public abstract class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }

        public NetworkObject Object { get; internal set; }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        public virtual void Spawned()
        {
        }
    }

    // One runner's copy of a spawned object; the copies of one object share its Id across the session's runners.
    public sealed class NetworkObject : MonoBehaviour
    {
        internal int Id;
        internal NetworkBehaviour Behaviour;
    }

    // A property whose value the state authority shares with every copy; OnChanged names a static method of the
    // same class taking a Changed<T>, called on every copy after the value changes.
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute
    {
        public string OnChanged { get; set; }
    }

    // Marks the field holding the starting value of a networked property (the weaver's generated field).
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultForPropertyAttribute : Attribute
    {
        public string PropertyName { get; }

        public DefaultForPropertyAttribute(string propertyName, int wordOffset, int wordCount)
        {
            PropertyName = propertyName;
        }
    }

    public struct Changed<T> where T : NetworkBehaviour
    {
        public T Behaviour { get; }

        internal Changed(T behaviour)
        {
            Behaviour = behaviour;
        }
    }
}
