/*
 * Holds a static three-part integer version, readable without any instance.
 */
using UnityEngine;

public class UnitySerializerVersion : MonoBehaviour {
	public static int [] version = {2, 5, 0};
}
