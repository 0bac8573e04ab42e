// Stand-in for PoolManager: a pool that reuses despawned copies of prefabs.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	public string poolName = "";

	private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
	private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);

	void Awake()
	{
		PoolManager.Pools[poolName] = this;
	}

	void OnDestroy()
	{
		SpawnPool registered;
		if(PoolManager.Pools.TryGetValue(poolName, out registered) && ReferenceEquals(registered, this)) PoolManager.Pools.Remove(poolName);
	}

	public Transform Spawn(Transform prefab)
	{
		Transform instance = null;
		List<Transform> free;
		if(despawned.TryGetValue(prefab, out free))
		{
			while(instance == null && free.Count > 0)
			{
				instance = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
		}
		if(instance == null)
		{
			instance = ((GameObject)Instantiate(prefab.gameObject)).transform;
			prefabOf[instance] = prefab;
		}
		instance.parent = transform;
		instance.gameObject.SetActive(true);
		instance.gameObject.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public void Despawn(Transform instance)
	{
		Transform prefab;
		// No OnDespawned message is sent here, unlike PoolManager, which notifies a despawned
		// instance.
		instance.gameObject.SetActive(false);
		if(!prefabOf.TryGetValue(instance, out prefab))
		{
			Debug.Log("SpawnPool " + poolName + ": " + instance.name + " was not spawned here");
			return;
		}
		List<Transform> free;
		if(!despawned.TryGetValue(prefab, out free))
		{
			free = new List<Transform>();
			despawned[prefab] = free;
		}
		if(!free.Contains(instance)) free.Add(instance);
	}
}
