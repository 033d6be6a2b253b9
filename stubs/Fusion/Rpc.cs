// Stands in for Photon Fusion 1.x's RPCs and its IL weaver. Fusion's weaver rewrites each [Rpc] method so that a
// call sends it; here Harmony patches the [Rpc] methods (and [Networked] setters) of the loaded NetworkBehaviour
// classes when the first NetworkRunner is made. A patched call runs no body of its own: it invokes the method on
// the caller's copy at once when the caller is a target (InvokeLocal), and sends it with its arguments to the other
// targets, whose runners invoke it on their copies of the same spawned object at their next Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using HarmonyLib;

namespace Fusion
{
    [Flags]
    public enum RpcSources
    {
        StateAuthority = 1,
        Proxies = 4,
        All = StateAuthority | Proxies,
    }

    [Flags]
    public enum RpcTargets
    {
        StateAuthority = 1,
        Proxies = 4,
        All = StateAuthority | Proxies,
    }

    public enum RpcHostMode
    {
        SourceIsServer,
        SourceIsHostPlayer,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcSources Sources { get; }

        public RpcTargets Targets { get; }

        public RpcHostMode HostMode { get; set; }

        public bool InvokeLocal { get; set; } = true;

        // Fusion runs a tick-aligned RPC on its tick; here every RPC runs at the receiver's next update.
        public bool TickAligned { get; set; } = true;

        public RpcAttribute(RpcSources sources, RpcTargets targets)
        {
            Sources = sources;
            Targets = targets;
        }
    }

    // On a PlayerRef parameter: the RPC goes to that player only.
    [AttributeUsage(AttributeTargets.Parameter)]
    public class RpcTargetAttribute : Attribute
    {
    }

    public struct RpcInfo
    {
        public PlayerRef Source { get; internal set; }
    }

    internal static class RpcDelivery
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Harmony harmony = new Harmony("Fusion.Rpc");
        private static readonly HashSet<Type> patched = new HashSet<Type>();

        // Set just before the stand-in invokes a patched method, so that this one call runs the game's body.
        [ThreadStatic]
        private static bool delivering;

        internal static void PatchLoadedTypes()
        {
            var fusion = typeof(NetworkBehaviour).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == fusion.GetName().Name)))
            {
                foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(NetworkBehaviour))))
                {
                    Patch(type);
                }
            }
        }

        internal static void Patch(Type type)
        {
            for (; type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                lock (patched)
                {
                    if (!patched.Add(type))
                    {
                        return;
                    }
                }
                foreach (var method in type.GetMethods(Members).Where(m => m.IsDefined(typeof(RpcAttribute))))
                {
                    harmony.Patch(method, prefix: new HarmonyMethod(typeof(RpcDelivery), nameof(RpcPrefix)));
                }
                foreach (var property in type.GetProperties(Members).Where(p => p.IsDefined(typeof(NetworkedAttribute)) && p.SetMethod != null))
                {
                    harmony.Patch(property.SetMethod, prefix: new HarmonyMethod(typeof(RpcDelivery), nameof(NetworkedSetterPrefix)));
                }
            }
        }

        private static bool RpcPrefix(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            if (delivering)
            {
                delivering = false;
                return true;
            }
            var runner = __instance.Runner;
            if (runner == null || runner.SessionInfo == null)
            {
                return false;
            }
            var method = (MethodInfo)__originalMethod;
            var rpc = method.GetCustomAttribute<RpcAttribute>();
            // A peer not among the allowed sources sends nothing.
            if ((rpc.Sources & (runner.IsServer ? RpcSources.StateAuthority : RpcSources.Proxies)) == 0)
            {
                return false;
            }
            var args = (object[])__args.Clone();
            var parameters = method.GetParameters();
            int infoIndex = Array.FindIndex(parameters, p => p.ParameterType == typeof(RpcInfo));
            if (infoIndex >= 0)
            {
                var source = runner.IsServer && rpc.HostMode != RpcHostMode.SourceIsHostPlayer ? PlayerRef.None : runner.LocalPlayer;
                args[infoIndex] = new RpcInfo { Source = source };
            }
            int targetIndex = Array.FindIndex(parameters, p => p.IsDefined(typeof(RpcTargetAttribute)));
            foreach (var target in runner.ActivePlayers)
            {
                bool isTarget = targetIndex >= 0
                    ? target == (PlayerRef)args[targetIndex]
                    : (rpc.Targets & (runner.IsHostPlayer(target) ? RpcTargets.StateAuthority : RpcTargets.Proxies)) != 0;
                if (!isTarget)
                {
                    continue;
                }
                if (target == runner.LocalPlayer)
                {
                    if (rpc.InvokeLocal)
                    {
                        Invoke(__instance, method, args);
                    }
                }
                else
                {
                    runner.Send(Op.Rpc, target, __instance.Object.Id, method.Name, args);
                }
            }
            return false;
        }

        // An RPC that reached this runner, on its copy of the object.
        internal static void Deliver(NetworkBehaviour copy, string name, object[] args)
        {
            if (copy != null)
            {
                Invoke(copy, Find(copy.GetType(), t => t.GetMethod(name, Members)), args);
            }
        }

        // The state authority's change reaches every copy, its own included, at each runner's next update.
        private static bool NetworkedSetterPrefix(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            if (delivering)
            {
                delivering = false;
                return true;
            }
            var runner = __instance.Runner;
            if (runner == null || !runner.IsServer)
            {
                return true;
            }
            var property = __originalMethod.DeclaringType.GetProperty(__originalMethod.Name.Substring("set_".Length), Members);
            var value = __args[0];
            if (Equals(property.GetValue(__instance), value))
            {
                return true;
            }
            int id = __instance.Object.Id;
            foreach (var target in runner.ActivePlayers.Where(p => p != runner.LocalPlayer))
            {
                runner.Send(Op.Networked, target, id, property.Name, value);
            }
            runner.Post(() =>
            {
                if (runner.FindCopy(id) != null)
                {
                    RaiseChanged(__instance, property);
                }
            });
            return true;
        }

        // A networked value that reached this runner, on its copy of the object.
        internal static void SetNetworked(NetworkBehaviour copy, string name, object value)
        {
            if (copy != null)
            {
                var property = Find(copy.GetType(), t => t.GetProperty(name, Members));
                Invoke(copy, property.SetMethod, new[] { value });
                RaiseChanged(copy, property);
            }
        }

        private static T Find<T>(Type type, Func<Type, T> member) where T : MemberInfo
        {
            for (; member(type) == null; type = type.BaseType)
            {
            }
            return member(type);
        }

        private static void RaiseChanged(NetworkBehaviour behaviour, PropertyInfo property)
        {
            var onChanged = property.GetCustomAttribute<NetworkedAttribute>().OnChanged;
            if (onChanged == null)
            {
                return;
            }
            var callback = property.DeclaringType.GetMethod(onChanged, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var changed = Activator.CreateInstance(callback.GetParameters()[0].ParameterType,
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { behaviour }, null);
            callback.Invoke(null, new[] { changed });
        }

        internal static void Invoke(NetworkBehaviour target, MethodInfo method, object[] args)
        {
            delivering = true;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                delivering = false;
            }
        }

        // The host's copy of a spawned object starts from the prefab's serialized fields, as Unity's instantiation
        // copies them, and from the [DefaultForProperty] fields of its networked properties.
        internal static void CopySerializedFields(NetworkBehaviour prefab, NetworkBehaviour copy)
        {
            foreach (var field in SerializedFields(prefab.GetType()))
            {
                field.SetValue(copy, field.GetValue(prefab));
            }
        }

        internal static void SetNetworkedDefaults(NetworkBehaviour copy)
        {
            for (var type = copy.GetType(); type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var property in NetworkedProperties(type))
                {
                    var defaultField = type.GetFields(Members).FirstOrDefault(f => f.GetCustomAttribute<DefaultForPropertyAttribute>()?.PropertyName == property.Name);
                    if (defaultField != null)
                    {
                        Invoke(copy, property.SetMethod, new[] { defaultField.GetValue(copy) });
                    }
                }
            }
        }

        // What a spawn carries to another runner: the copy's serialized fields (its prefab's, alike on every peer)
        // and networked properties, as name and value pairs.
        internal static object[] State(NetworkBehaviour copy)
        {
            var values = new List<object>();
            foreach (var field in SerializedFields(copy.GetType()))
            {
                values.Add(field.Name);
                values.Add(field.GetValue(copy));
            }
            for (var type = copy.GetType(); type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var property in NetworkedProperties(type))
                {
                    values.Add(property.Name);
                    values.Add(property.GetValue(copy));
                }
            }
            return values.ToArray();
        }

        internal static void SetState(NetworkBehaviour copy, object[] state)
        {
            for (int i = 0; i < state.Length; i += 2)
            {
                string name = (string)state[i];
                var member = Find(copy.GetType(), t => (MemberInfo)t.GetField(name, Members) ?? t.GetProperty(name, Members));
                if (member is PropertyInfo property)
                {
                    Invoke(copy, property.SetMethod, new[] { state[i + 1] });
                }
                else
                {
                    ((FieldInfo)member).SetValue(copy, state[i + 1]);
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Members).Where(f => (f.IsPublic || f.IsDefined(typeof(UnityEngine.SerializeField)))
                    && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly))
                {
                    yield return field;
                }
            }
        }

        private static IEnumerable<PropertyInfo> NetworkedProperties(Type type) =>
            type.GetProperties(Members).Where(p => p.IsDefined(typeof(NetworkedAttribute)) && p.SetMethod != null);
    }
}
