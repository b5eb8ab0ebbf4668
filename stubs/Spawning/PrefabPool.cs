// Stand-in for JamesFrowen.Spawning: prefab pools that reuse inactive instances (MirrorPrefabPool also serves Mirror's client spawns).
using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JamesFrowen.Spawning
{
    public class PrefabPool : IDisposable
    {
        internal readonly GameObject prefab;
        readonly int max;
        readonly Stack<PrefabPoolBehaviour> pool = new Stack<PrefabPoolBehaviour>();
        readonly List<PrefabPoolBehaviour> created = new List<PrefabPoolBehaviour>();

        public PrefabPool(GameObject prefab, int max, int warmup)
        {
            this.prefab = prefab;
            this.max = max;
            // Scripts of the prefab fetch their PrefabPoolBehaviour in Awake, so it is on the prefab before any instance exists.
            if (prefab != null && prefab.GetComponent<PrefabPoolBehaviour>() == null) prefab.AddComponent<PrefabPoolBehaviour>();
            for (int i = 0; i < warmup && i < max; i++) { var b = Create(); b.pooled = true; pool.Push(b); }
        }

        // A new instance, made while the prefab is inactive so that it wakes up only when spawned.
        PrefabPoolBehaviour Create()
        {
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject go;
            try { go = Object.Instantiate(prefab); }
            finally { prefab.SetActive(wasActive); }
            var b = go.GetComponent<PrefabPoolBehaviour>();
            b.pool = this;
            created.Add(b);
            return b;
        }

        PrefabPoolBehaviour Take()
        {
            while (pool.Count > 0)
            {
                var b = pool.Pop();
                if (b != null) { b.pooled = false; return b; }
            }
            return Create();
        }

        public PrefabPoolBehaviour Spawn()
        {
            var b = Take();
            b.gameObject.SetActive(true);
            return b;
        }
        public PrefabPoolBehaviour Spawn(Transform parent)
        {
            var b = Take();
            b.transform.SetParent(parent, false);
            b.gameObject.SetActive(true);
            return b;
        }
        public PrefabPoolBehaviour Spawn(Vector3 position) => Spawn(position, Quaternion.identity);
        public PrefabPoolBehaviour Spawn(Vector2 position) => Spawn((Vector3)position, Quaternion.identity);
        internal PrefabPoolBehaviour Spawn(Vector3 position, Quaternion rotation)
        {
            var b = Take();
            b.transform.position = position;
            b.transform.rotation = rotation;
            b.gameObject.SetActive(true);
            return b;
        }

        // Back into the pool, inactive; past the pool's size the instance is destroyed.
        internal void Release(PrefabPoolBehaviour b)
        {
            if (b == null || b.pooled) return;
            b.gameObject.SetActive(false);
            if (pool.Count >= max) { created.Remove(b); b.pool = null; Object.Destroy(b.gameObject); }
            else { b.pooled = true; pool.Push(b); }
        }

        // Destroys the pooled instances; those in use are let go (their Unspawn then destroys them).
        public virtual void Dispose()
        {
            foreach (var b in pool) if (b != null) Object.Destroy(b.gameObject);
            foreach (var b in created) if (b != null) b.pool = null;
            pool.Clear();
            created.Clear();
        }
    }

    public class MirrorPrefabPool : PrefabPool
    {
        public MirrorPrefabPool(GameObject prefab, int max, int warmup) : base(WithAssetId(prefab), max, warmup)
        {
            NetworkClient.RegisterPrefab(prefab, msg => Spawn(msg.position, msg.rotation).gameObject, go => go.GetComponent<PrefabPoolBehaviour>().Unspawn());
        }

        // The prefab's asset id is set before the warm-up copies are made, so they carry it too.
        static GameObject WithAssetId(GameObject prefab) { NetworkClient.AssetId(prefab); return prefab; }

        public override void Dispose()
        {
            NetworkClient.UnregisterPrefab(prefab);
            base.Dispose();
        }
    }

    public class PrefabPoolBehaviour : MonoBehaviour
    {
        internal PrefabPool pool;
        [NonSerialized] internal bool pooled;

        public void Unspawn()
        {
            if (pool != null) pool.Release(this);
            else Destroy(gameObject);
        }

        public static implicit operator GameObject(PrefabPoolBehaviour behaviour) => behaviour == null ? null : behaviour.gameObject;
    }
}
