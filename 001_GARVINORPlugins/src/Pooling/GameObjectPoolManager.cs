/*
 * Reuses GameObject instances per prefab. Instantiate takes the oldest pooled instance of a prefab
 * or creates one, recording each created instance's prefab; Recycle uses that record to park the
 * instance, inactive, under recyclingTfm in its prefab's pool. Start fills pools from
 * initContents, DelayRecycle defers Recycle to a real-time deadline checked in Update, and Clear
 * destroys pooled instances and forgets every record.
 */
using System.Collections.Generic;
using System;

namespace GARVINOR.Plugins.Pooling
{
	using UnityEngine;
	public class GameObjectPoolManager:MonoBehaviour
	{
		[SerializeField] private UnityEngine.Transform recyclingTfm;
		[SerializeField] private InitPoolContent[] initContents;
		
		private Dictionary<GameObject, List<GameObject>> goPoolByPfb = new Dictionary<GameObject, List<GameObject>>();
		/// <summary>
		/// Maps an instance to its source prefab. An entry is written only when an instance is
		/// first created and is kept across reuse; Recycle destroys anything not listed here.
		/// </summary>
		private Dictionary<GameObject, GameObject> goRecyclingPrefabs = new Dictionary<GameObject, GameObject>();
		private List<DelayedRecycle> delayedRecycles = new List<DelayedRecycle>();
		
		public GameObjectPoolManager()
		{
			// Set at construction, so Instance refers to the most recently constructed manager.
			Instance = this;
		}
		
		public static GameObjectPoolManager Instance { get; private set; }

		private void Start()
		{
			for (int i = 0; i < initContents.Length; i++)
			{
				InitPoolContent initPoolContent = initContents[i];
				GameObject[] instantiated = new GameObject[initPoolContent.Count];
				for (int j = 0; j < initPoolContent.Count; j++)
				{
					instantiated[j] = Instantiate(initPoolContent.Prefab, Vector3.zero, Quaternion.identity, null, false);
				}
				// Recycling only after all are created matters: recycling each one at once would
				// let the next Instantiate take it back, leaving one instance instead of Count.
				for (int j = 0; j < instantiated.Length; j++)
				{
					GameObject goInstance = instantiated[j];
					Recycle(goInstance);
				}
			}
		}

		public UnityEngine.GameObject Instantiate(UnityEngine.GameObject prefab, Vector3 position, Quaternion rotation, UnityEngine.Transform parentTfm = null, bool logNewGO=true)
		{
			List<GameObject> goPool = null;
			if (!goPoolByPfb.TryGetValue(prefab, out goPool))
			{
				goPool = new List<GameObject>();
				goPoolByPfb.Add(prefab, goPool);
			}
			GameObject res = null;
			bool noGOInPool = goPool.Count == 0;
			if (noGOInPool)
			{
				if(logNewGO)Debug.LogWarningFormat("GameObjectPoolManager > Creating a new {0} instance and adding it to pool", prefab.name);
				res = UnityEngine.Object.Instantiate(prefab, position, rotation);
			}
			else
			{
				res = goPool[0]; 
				goPool.RemoveAt(0);
			}
			
			UnityEngine.Transform goInstanceTfm = res.transform;
			if (!noGOInPool)//need to keep position if it's instanciated (otherwise position is kept)
			{
				goInstanceTfm.position = position;
				goInstanceTfm.rotation = rotation;
			}
			res.SetActive(true);
			UnityEngine.Transform prefabTfm = prefab.transform;
			// Scale, and size for UI objects, are reset to the prefab's values so that changes
			// made while an instance was in use do not carry over.
			goInstanceTfm.localScale = prefabTfm.localScale;
			if (goInstanceTfm is RectTransform)
			{
				RectTransform goInstanceRectTfm = goInstanceTfm as RectTransform;
				RectTransform prefabRectTfm = prefabTfm as RectTransform;
				goInstanceRectTfm.sizeDelta = prefabRectTfm.sizeDelta;
			}
			// SetParent with one argument keeps the world position; a null parent puts the object
			// at the scene root.
			goInstanceTfm.SetParent(parentTfm);
			if (noGOInPool)
			{
				goRecyclingPrefabs.Add(res, prefab);
			}
						
			return res;
		}


		public void Recycle(UnityEngine.GameObject poolGO)
		{
			GameObject prefab = null;
			if (!goRecyclingPrefabs.TryGetValue(poolGO, out prefab))
			{
				Debug.LogErrorFormat("Unable to recycle {0}: no recycling prefab found! > destroying game object...", poolGO.name);
				UnityEngine.Object.Destroy(poolGO);
				return;
			}
			UnityEngine.Transform tfm = poolGO.transform;
			tfm.SetParent(recyclingTfm);
			poolGO.SetActive(false);
			List<GameObject> goPool = null;
			if (!goPoolByPfb.TryGetValue(prefab, out goPool))
			{
				goPool = new List<GameObject>();
				goPoolByPfb.Add(prefab, goPool);
			}
			goPool.Add(poolGO);
		}

		public void Clear()
		{
			// Only pooled, inactive instances are destroyed, but all records are cleared, so an
			// instance still in use is destroyed when it is later recycled.
			Dictionary<UnityEngine.GameObject,System.Collections.Generic.List<UnityEngine.GameObject>>.Enumerator e=goPoolByPfb.GetEnumerator();
			while (e.MoveNext())
			{
				List<GameObject> list = e.Current.Value;
				for (int i = 0; i < list.Count; i++)
				{
					GameObject go = list[i];
					if(go!=null)UnityEngine.Object.Destroy(go);
				}
				list.Clear();
			}
			goRecyclingPrefabs.Clear();
		}

		public void DelayRecycle(UnityEngine.GameObject poolGO, float delay)
		{
			if (delay > 0)
			{
				// The deadline is on the real-time clock, unaffected by Time.timeScale.
				delayedRecycles.Add(new DelayedRecycle{PoolGO=poolGO, Time=Time.realtimeSinceStartup+delay});
			}
			else Recycle(poolGO);
		}

		private struct DelayedRecycle
		{
			public GameObject PoolGO;
			public float Time;
		}

		private void Update()
		{
			float time = Time.realtimeSinceStartup;
			for (int i = 0; i < delayedRecycles.Count; i++)
			{
				DelayedRecycle item = delayedRecycles[i];
				if (time >= item.Time)
				{
					Recycle(item.PoolGO);
					// i-- keeps the index on the item that shifted into this slot.
					delayedRecycles.RemoveAt(i--);
				}
			}
		}

		[Serializable]
		public struct InitPoolContent
		{
			public GameObject Prefab;
			public int Count;
		}
	}
}
