// The start's editor assets, their parts: what the editor's prefabs and scene objects hold beyond the
// blank placeholders that Boot.Asset makes (screens hidden by their canvas groups, live parts, points,
// the engine components that their scripts take), for the start's prefabs and for what a scene holds.
using System;
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using UnityEngine;

public static partial class Boot
{
    // The editor's layers: land and rafts are ground; pickups, chests and bottles, players and enemy
    // hurtboxes each have their own, and the masks of the player and the pickups name them.
    public const int GroundLayer = 8, PickupLayer = 9, ChestLayer = 10, PlayerLayer = 11, EnemyLayer = 12;

    // A screen's parts are active, as in the editor; the screen itself too when it is always there.
    static void Live(Component screen, bool always)
    {
        foreach (Transform part in screen.GetComponentsInChildren<Transform>(true))
            if (part != screen.transform || always)
                part.gameObject.SetActive(true);
    }

    // Screens in the editor sit on an object with their own canvas group, hidden until shown.
    public static void Screens(Component owner)
    {
        foreach (MonoBehaviour screen in owner.GetComponentsInChildren<MonoBehaviour>(true))
            if (ScreenTypes.Contains(screen.GetType()) && screen.GetComponent<CanvasGroup>() == null)
                screen.gameObject.AddComponent<CanvasGroup>().DisplayCanvasGroup(false);
    }

    static readonly HashSet<Type> ScreenTypes = new HashSet<Type>
    {
        typeof(LoadoutMenuController), typeof(CharacterInfoScreenController), typeof(OptionsScreenController), typeof(TextLogController),
        typeof(HubShopMenuController), typeof(MissionMenuController), typeof(NewsboardMenuController), typeof(PunchCardMenuController),
        typeof(ShowControlsMenuController), typeof(LobbyGhostDisplayController), typeof(EmoteWheelController), typeof(EmoteLoadoutController),
        typeof(ReadyCheckerController), typeof(MenuPlayerControlDisplayController), typeof(PromptHandlerController),
        typeof(PortraitDialoguePopupController),
    };

    // The prefab's own points (Transform fields) are child objects, its curves an arc, and its parts'
    // references to a network behaviour (their entity, player) point at the prefab's own, or stay empty until play sets them.
    public static void Wire(GameObject prefab, bool activeParts = false)
    {
        if (activeParts)
            foreach (Transform part in prefab.GetComponentsInChildren<Transform>(true))
            {
                part.gameObject.SetActive(true);
                if (part.GetComponent<ParticleMaterialEditController>() != null && part.GetComponent<ParticleSystem>() == null)
                    part.gameObject.AddComponent<ParticleSystemRenderer>().gameObject.AddComponent<ParticleSystem>();
                if (part.GetComponent<GeneralAnimatorController>() != null && part.GetComponent<SpriteRenderer>() == null)
                    part.gameObject.AddComponent<SpriteRenderer>();
                if (part.GetComponent<PlayerDistanceSearcherController>() != null && part.GetComponent<CircleCollider2D>() == null)
                    part.gameObject.AddComponent<CircleCollider2D>();
            }
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
        {
            Points(c);
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    object value = f.GetValue(c);
                    if (f.FieldType == typeof(AnimationCurve) && value == null)
                        f.SetValue(c, new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
                    else if (activeParts && f.FieldType == typeof(Sprite[]) && ((Sprite[])value).Length == 0)
                        f.SetValue(c, new[] { Blank() });
                    else if (value is NetworkBehaviour part && part.gameObject != prefab)
                    {
                        part.transform.SetParent(null);
                        f.SetValue(c, prefab.GetComponent(f.FieldType));
                    }
                }
        }
    }

    // What the editor's prefab or scene object holds beyond Prefab's placeholders: its inner
    // objects filled `depth` levels deeper, no nested network objects, and its points (child transforms).
    public static void Compose(GameObject prefab, int depth = 2)
    {
        for (int i = 0; i < depth; i++)
            foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
                Deepen(c);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            Repoint(c);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            foreach ((FieldInfo field, Type needed) in Instances(c.GetType()))
                if (field.GetValue(c) is GameObject inner && inner != null && inner.GetComponent(needed) == null)
                {
                    inner.AddComponent(needed);
                    Compose(inner, 1);
                }
        Unnest(prefab);
        Take(prefab);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            Points(c);
        // Raft checkers look for ground on the ground layer (land and rafts).
        foreach (RaftCheckerController checker in prefab.GetComponentsInChildren<RaftCheckerController>(true))
            Set(checker, "groundLayer", (LayerMask)(1 << GroundLayer));
        // The prefab's inner parts are active, as the editor's are; prefabs that it holds (a GameObject
        // field, a field named for a prefab) are not parts and stay inactive.
        var held = new List<GameObject>();
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is GameObject g && g != null)
                        held.Add(g);
                    else if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && f.GetValue(c) is Component p && p != null)
                        held.Add(p.gameObject);
        foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
            if (t != prefab.transform && !held.Contains(t.gameObject))
                t.gameObject.SetActive(true);
    }

    // The engine components that a script takes when it wakes or starts (GetComponent<T>() in Awake,
    // OnEnable or Start), from its own object or from the object of the field that it calls it on
    // (sr.GetComponent<Animator>()): the editor's objects have them.
    public static void Take(GameObject prefab)
    {
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            foreach ((FieldInfo from, Type needed) in Takes(c.GetType()))
                if ((from == null ? c : from.GetValue(c)) is Component on && on != null && on.GetComponent(needed) == null)
                    on.gameObject.AddComponent(needed);
    }

    static readonly Dictionary<Type, List<(FieldInfo, Type)>> takes = new Dictionary<Type, List<(FieldInfo, Type)>>();

    static List<(FieldInfo, Type)> Takes(Type type)
    {
        if (takes.TryGetValue(type, out var list))
            return list;
        list = new List<(FieldInfo, Type)>();
        for (Type t = type; t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (string name in new[] { "Awake", "OnEnable", "Start", "AwakeSetup" })
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                byte[] il = m?.GetMethodBody()?.GetILAsByteArray();
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    if (il[i] != 0x28 && il[i] != 0x6F)
                        continue;
                    try
                    {
                        MethodBase called = t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1), t.GetGenericArguments(), null);
                        if (called.Name == "GetComponent" && called.IsGenericMethod && called.DeclaringType.Assembly == typeof(GameObject).Assembly)
                        {
                            Type c = called.GetGenericArguments()[0];
                            // The call right after loading one of the script's own fields (ldfld) is made on that field's object.
                            FieldInfo from = i >= 5 && il[i - 5] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, i - 4)) is FieldInfo f
                                && typeof(Component).IsAssignableFrom(f.FieldType) && f.DeclaringType.IsAssignableFrom(type) ? f : null;
                            if (!c.IsAbstract && c.Assembly == typeof(GameObject).Assembly && !list.Contains((from, c)))
                                list.Add((from, c));
                        }
                    }
                    catch (ArgumentException) { }
                }
            }
        return takes[type] = list;
    }

    // The prefabs that a script instantiates and takes a component from (Instantiate(heartPrefab)
    // .GetComponent<PlayerHeartController>()): the editor's prefab has that component.
    static readonly Dictionary<Type, List<(FieldInfo, Type)>> instances = new Dictionary<Type, List<(FieldInfo, Type)>>();

    static List<(FieldInfo, Type)> Instances(Type type)
    {
        if (instances.TryGetValue(type, out var list))
            return list;
        list = new List<(FieldInfo, Type)>();
        for (Type t = type; t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                FieldInfo loaded = null;
                int at = 0;
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                    try
                    {
                        if (il[i] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, i + 1)) is FieldInfo f && f.FieldType == typeof(GameObject) && f.DeclaringType.IsAssignableFrom(type))
                        {
                            loaded = f;
                            at = i;
                        }
                        else if ((il[i] == 0x28 || il[i] == 0x6F) && loaded != null && i - at < 40
                            && t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)) is MethodInfo called && called.Name == "GetComponent" && called.IsGenericMethod
                            && called.GetGenericArguments()[0] is Type c && c.Assembly == typeof(GameManager).Assembly && !list.Contains((loaded, c)))
                        {
                            list.Add((loaded, c));
                            loaded = null;
                        }
                    }
                    catch (Exception e) when (e is ArgumentException || e is BadImageFormatException) { }
            }
        return instances[type] = list;
    }

    static void Deepen(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsInitOnly
                    && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) && f.GetValue(c) is var v && (v == null || (v is UnityEngine.Object o && o == null)))
                    f.SetValue(c, Holder(c, f.FieldType) ?? Placeholder(f.FieldType, c, f.Name, 2));
    }

    // A part's reference to the object that holds it (its ship, its canvas, its entity).
    static Component Holder(Component c, Type type)
    {
        if (!typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
            return null;
        for (Transform p = c.transform.parent; p != null; p = p.parent)
            if (p.GetComponent(type) is Component holder && holder != null)
                return holder;
        return null;
    }

    // An inner object's reference to the object that holds it (a popup's canvas) points there, not at
    // a placeholder of its own.
    static void Repoint(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.GetValue(c) is Component r && r != null && r.transform.parent == c.transform && r.name == f.Name && c.transform.parent != null)
                {
                    Component holder = null;
                    for (Transform p = c.transform.parent; p != null && holder == null; p = p.parent)
                        holder = p.GetComponent(f.FieldType);
                    if (holder != null)
                    {
                        f.SetValue(c, holder);
                        r.transform.SetParent(null);
                        UnityEngine.Object.Destroy(r.gameObject);
                    }
                }
    }

    // A network object holds no other network object, and an entity's raft is one of the raft manager's:
    // a reference to one (another scene object, or state set at run time like the current boss or the
    // raft stood on) starts empty, so the placeholders for them go.
    static void Unnest(GameObject prefab)
    {
        var nested = new List<GameObject>();
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            if ((c is NetworkIdentity || c is RaftController) && c.gameObject != prefab && !nested.Contains(c.gameObject))
                nested.Add(c.gameObject);
        foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is Component r && r != null && nested.Exists(n => Under(r.transform, n.transform)))
                        f.SetValue(c, null);
        foreach (GameObject n in nested)
        {
            n.transform.SetParent(null);
            UnityEngine.Object.Destroy(n);
        }
    }

    static bool Under(Transform t, Transform parent)
    {
        for (; t != null; t = t.parent)
            if (t == parent)
                return true;
        return false;
    }

    // The scene's points (spawn spots, ladders, rescue spots...): a child transform for each Transform
    // field (or array slot) that the scene object's component leaves empty.
    static void Points(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    continue;
                if (f.FieldType == typeof(Transform) && (Transform)f.GetValue(c) == null)
                    f.SetValue(c, Child(c, f.Name));
                else if (f.FieldType == typeof(Transform[]) && f.GetValue(c) is Transform[] points)
                    for (int i = 0; i < points.Length; i++)
                        if (points[i] == null)
                            points[i] = Child(c, f.Name + i);
            }
    }

    public static Transform Child(Component parent, string name)
    {
        Transform t = GameObject.CreatePrefab(name).transform;
        t.SetParent(parent.transform, false);
        return t;
    }

    // The masks of the layers that a player, an ally or a pickup looks for.
    public static void Masks(Component c)
    {
        foreach (var (field, layer) in new[] { ("groundLayer", GroundLayer), ("pickUpLayer", PickupLayer), ("chestLayer", ChestLayer), ("playerLayer", PlayerLayer), ("enemyHurtBoxLayer", EnemyLayer) })
            if (c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null)
                Set(c, field, (LayerMask)(1 << layer));
    }
}
