// Stand-in for PoolManager: the pools by name.
using System.Collections.Generic;

public static class PoolManager
{
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}
