/*
 * Keeps a pool of instances of the serialized prefab. GetInstance reuses an inactive pooled one,
 * or instantiates a new child under this object, then activates it and moves it to the end of its
 * siblings. ReturnInstance deactivates it and puts it back in the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalsaLio.Development
{
	public class MonoPool<T> : MonoBehaviour where T : Component
	{
		[SerializeField]
		T prefab;

		readonly List<T> pool = new List<T>();
		readonly List<T> instancesInUse = new List<T>();

		public T GetInstance()
		{
			var instance = pool.FirstOrDefault();

			if(instance == null)
			{
				instance = Instantiate(prefab, transform);
			}
			else
			{
				pool.Remove(instance);
			}

			instancesInUse.Add(instance);
			instance.gameObject.SetActive(true);
			instance.transform.SetAsLastSibling();

			return instance;
		}

		public void ReturnInstance(T instance)
		{
			instancesInUse.Remove(instance);
			pool.Add(instance);
			instance.gameObject.SetActive(false);
		}

		public void ReturnAllInstances()
		{
			// Walks backwards because each ReturnInstance removes the item from instancesInUse.
			for(int i = instancesInUse.Count - 1; i >= 0; i--)
			{
				var instance = instancesInUse[i];
				ReturnInstance(instance);
			}
		}
	}
}
