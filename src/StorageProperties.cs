/*
 * Holds two inspector-assigned slots each for objects, sprites, text meshes, integers, floats and
 * booleans, with no behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("My Components/StorageProperties")]
public class StorageProperties : MonoBehaviour {
    public GameObject object1;
    public GameObject object2;
    public tk2dSprite sprite1;
    public tk2dSprite sprite2;
    public tk2dTextMesh text1;
    public tk2dTextMesh text2;
    public int type1;
    public int type2;
    public int int1;
    public int int2;
    public float float1;
    public float float2;
    public bool bool1;
    public bool bool2;
}
