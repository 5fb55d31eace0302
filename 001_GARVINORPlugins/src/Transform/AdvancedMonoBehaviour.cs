/*
 * Base component that caches its Transform, calls DontDestroyOnLoad in Awake when set (overrides
 * need base.Awake), and rebuilds dictionaries from parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARVINOR.Plugins.Transform
{
	public class AdvancedMonoBehaviour:MonoBehaviour
	{
		[SerializeField] private bool dontDestroyOnLoad;

		private UnityEngine.Transform _tfm;
		
		public UnityEngine.Transform Tfm
		{
			get
			{
				if (_tfm == null)
				{
					_tfm = GetComponent<UnityEngine.Transform>();
				}
				return _tfm;
			}
		}

		protected virtual void Awake()
		{
			if(dontDestroyOnLoad)DontDestroyOnLoad(gameObject);
		}
		
		protected void InitDictionary<T, U>(List<T> keys, List<U> values, ref Dictionary<T, U> dictionary)
		{
			dictionary.Clear();
			for (int i = 0; i < keys.Count; i++)
			{
				// Duplicate keys keep their first value; values must hold at least as many items
				// as keys.
				if (!dictionary.ContainsKey(keys[i])) dictionary.Add(keys[i], values[i]);
			}
		}
	}
}
