// Stand-in for the engine's object copying behind Object.Instantiate: copies a GameObject tree field by field and points inner references at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static object NewInstance(Type t)
        {
            object o;
            try { o = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException) { o = RuntimeHelpers.GetUninitializedObject(t); }
            (o as Object)?.EnsureId();
            return o;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.m_GO;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.m_Name = original.m_Name + "(Clone)";
                if (copy is ScriptableObject) { Engine.CallByName(copy, "Awake"); Engine.CallByName(copy, "OnEnable"); }
                return copy;
            }
            var root = CloneTree(srcGo, map);
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
            root.m_Name = srcGo.m_Name + "(Clone)";
            var rt = root.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent; parent.m_Children.Add(rt); root.m_Scene = null;
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (worldStays) { rt.position = srcGo.m_Transform.position; rt.rotation = srcGo.m_Transform.rotation; }
            }
            else
            {
                var scene = SceneManager.ActiveData;
                root.m_Scene = scene; scene.roots.Add(root);
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (srcGo.m_Transform.m_Parent != null) { rt.m_LocalPosition = srcGo.m_Transform.position; rt.m_LocalRotation = srcGo.m_Transform.rotation; }
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.m_Name, null, src.m_Transform is RectTransform)
            {
                m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer, isStatic = src.isStatic
            };
            map[src] = g;
            map[src.m_Transform] = g.m_Transform;
            g.m_Transform.CopyLocal(src.m_Transform);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)NewInstance(c.GetType());
                cc.m_GO = g;
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                g.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                if (ch.m_GO.m_Destroyed) continue;
                var cg = CloneTree(ch.m_GO, map);
                cg.m_Transform.m_Parent = g.m_Transform;
                cg.m_Scene = null;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        // ---------- field copying (the engine's serialization rules) ----------
        enum Kind { Plain, UnityRef, Deep, Foreign }
        sealed class Plan { public FieldInfo f; public Kind k; }
        static readonly Dictionary<Type, Plan[]> s_Plans = new Dictionary<Type, Plan[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(object);

        static Plan[] PlanFor(Type type)
        {
            if (s_Plans.TryGetValue(type, out var p)) return p;
            var list = new List<Plan>();
            for (var t = type; t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Engine-side (stand-in) types keep all their state; the game's types follow the engine's serialization rules.
                    bool engine = t.Assembly == s_Stubs;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    var k = KindOf(f.FieldType, engine);
                    if (k.HasValue) list.Add(new Plan { f = f, k = k.Value });
                }
            return s_Plans[type] = list.ToArray();
        }

        static bool IsSystem(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
        // Values with no reference inside: copied as they are.
        static bool IsPlainValue(Type t)
        {
            // Any struct counts here, with or without [Serializable]; Unity serializes a custom
            // struct only when it carries that attribute, so such a field would not be copied
            // there.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            if (s_Plain.TryGetValue(t, out var r)) return r;
            s_Plain[t] = true;
            r = true;
            foreach (var f in t.GetFields(Fields)) if (!IsPlainValue(f.FieldType)) { r = false; break; }
            return s_Plain[t] = r;
        }

        // null: the engine would not copy a field of this type (the copy keeps what its constructor made).
        static Kind? KindOf(Type t, bool engine)
        {
            if (IsPlainValue(t)) return Kind.Plain;
            if (typeof(Object).IsAssignableFrom(t)) return Kind.UnityRef;
            if (t.IsValueType) return Kind.Deep;
            // Jagged arrays and lists of lists pass here and in the next check, because the
            // element kind is tested recursively, while Unity's serializer does not serialize
            // nested containers.
            if (t.IsArray && t.GetArrayRank() == 1 && KindOf(t.GetElementType(), false).HasValue) return Kind.Deep;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && KindOf(t.GetGenericArguments()[0], false).HasValue) return Kind.Deep;
            if (t.IsClass && !t.IsAbstract && !IsSystem(t) && t.IsDefined(typeof(SerializableAttribute), false)) return Kind.Deep;
            return engine ? Kind.Foreign : (Kind?)null;
        }

        // Another kind of collection held by a stand-in: a copy made by its copying constructor, else the same object.
        static object CopyForeign(object v)
        {
            var t = v.GetType();
            if (v is ICloneable c && t.IsArray) return c.Clone();
            foreach (var ctor in t.GetConstructors())
            {
                var ps = ctor.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsInterface && ps[0].ParameterType.IsAssignableFrom(t)) return ctor.Invoke(new[] { v });
            }
            return v;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var p in PlanFor(src.GetType()))
            {
                var v = p.f.GetValue(src);
                if (p.k == Kind.Plain) { p.f.SetValue(dst, v); continue; }
                var c = CopyValue(v, p.k, map, depth);
                if (c != Skip) p.f.SetValue(dst, c);
            }
        }

        static object CopyValue(object v, Kind k, Dictionary<object, object> map, int depth)
        {
            // A null [Serializable] class field comes out null; Unity's serializer has no null for
            // such fields and would give the copy a fresh instance.
            if (v == null || k == Kind.Plain) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (k == Kind.Foreign) return CopyForeign(v);
            if (depth > 10) return Skip;
            var t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v; var et = t.GetElementType(); var ek = KindOf(et, false) ?? Kind.Plain;
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), ek, map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var ek = KindOf(t.GetGenericArguments()[0], false) ?? Kind.Plain;
                var r = (IList)Activator.CreateInstance(t, list.Count);
                foreach (var e in list) { var c = CopyValue(e, ek, map, depth + 1); r.Add(c == Skip ? null : c); }
                return r;
            }
            if (KindOf(t, false) != Kind.Deep) return v;
            // The copy takes the value's runtime type; Unity's serializer, without
            // SerializeReference, builds the field's declared type and drops fields that only a
            // subclass has.
            var copy = t.IsValueType ? v : NewInstance(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
