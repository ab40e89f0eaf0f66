// Stand-in for the PoolManager object-pool library (PathologicalGames): a plain stand-in with the
// pools table, Spawn by prefab name and Despawn, as the game calls them.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>
        /// Every SpawnPool that has woken, by pool name.
        /// </summary>
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public List<Transform> prefabs = new List<Transform>();

        // Instances made by this pool, with the name of the prefab each came from.
        private Dictionary<Transform, string> m_prefabOf = new Dictionary<Transform, string>();
        private List<Transform> m_despawned = new List<Transform>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = gameObject.name;
            }
            PoolManager.Pools[poolName] = this;
        }

        /// <summary>
        /// Reuses a despawned instance of the prefab, or instantiates a new one under the pool;
        /// the instance is then activated, so its OnEnable runs on every spawn.
        /// </summary>
        public Transform Spawn(string prefabName)
        {
            m_despawned.RemoveAll(t => t == null);
            Transform inst = m_despawned.Find(t => m_prefabOf[t] == prefabName);
            if (inst != null)
            {
                m_despawned.Remove(inst);
            }
            else
            {
                Transform prefab = prefabs.Find(p => p != null && p.name == prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                    return null;
                }
                GameObject go = Instantiate(prefab.gameObject, prefab.position, prefab.rotation, transform) as GameObject;
                inst = go.transform;
                m_prefabOf[inst] = prefabName;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>
        /// Deactivates the instance and keeps it for the next Spawn of its prefab.
        /// </summary>
        public void Despawn(Transform instance)
        {
            if (instance == null || !m_prefabOf.ContainsKey(instance) || m_despawned.Contains(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            m_despawned.Add(instance);
        }
    }
}
