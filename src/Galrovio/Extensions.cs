/*
 * Extension methods that give GameObjects, MonoBehaviours and tk2d sprites, text meshes and UI
 * buttons short accessors for components, world position, sprite size, opacity, visibility,
 * brightness and input enabling. Visibility is a view on the colour's alpha channel: GetVisible
 * tests for alpha above zero, and SetVisible writes alpha 1 or 0. The overloads for two-state
 * buttons write to the sprites of both state objects but read only the up or on state, so the
 * reading matches both states only when they were changed through these methods. Shuffle draws
 * from the shared generator in Math2, and the sprite size helpers forward to Util2.
 */
using System.Collections.Generic;
using Galrovio;
using UnityEngine;
using System.Collections;

namespace Galrovio
{
    public static class Extensions
    {
        /// <summary>
        /// Shuffles in place, Fisher–Yates style: as n counts down from Count, the last unshuffled
        /// slot is swapped with a random index k in [0, n), so each ordering is equally likely. A
        /// list of zero or one item is left unchanged. For 3 items, k is drawn from [0,3) and then
        /// from [0,2), which gives 3×2 = 6 equally likely orderings.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                int k = Math2.random.Next(0, n) % n;
                n--;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// The object must be a GameObject, and the cast throws for any other UnityEngine.Object.
        /// The pool works on Transforms, so the spawned Transform is mapped back to its GameObject.
        /// </summary>
        public static GameObject Spawn(this SpawnPool pool, UnityEngine.Object obj)
        {
            return (pool.Spawn(((GameObject)obj).transform)).gameObject;
        }

        /// <summary>
        /// Pairs with Spawn above by handing the pool the same Transform handle it spawned.
        /// </summary>
        public static void Despawn(this SpawnPool pool, GameObject obj)
        {
            pool.Despawn(obj.transform);
        }

        /// <summary>
        /// Width of the tk2dBaseSprite's bounds, taken as an absolute value by Util2.SpriteWidth.
        /// It throws if the object has no tk2dBaseSprite.
        /// </summary>
        public static float spriteWidth(this GameObject obj)
        {
            return Util2.SpriteWidth(obj);
        }

        public static float spriteWidth(this MonoBehaviour obj)
        {
            return Util2.SpriteWidth(obj);
        }

        public static float spriteHeight(this GameObject obj)
        {
            return Util2.SpriteHeight(obj);
        }

        public static float spriteHeight(this MonoBehaviour obj)
        {
            return Util2.SpriteHeight(obj);
        }

        /// <summary>
        /// Any alpha above zero counts as visible, so a sprite faded to 0.1 still reads as visible.
        /// </summary>
        public static bool GetVisible(this tk2dBaseSprite obj)
        {
            if (obj.color.a > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool GetVisible(this tk2dTextMesh obj)
        {
            if (obj.color.a > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only the up state's sprite is tested, and the down state is not checked.
        /// </summary>
        public static bool GetVisible(this tk2dUIUpDownButton obj)
        {
            if (obj.upStateGO.baseSprite().color.a > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        
        /// <summary>
        /// Writes full or zero alpha and keeps the RGB values, so a partial opacity such as 0.5 is
        /// replaced by 1 after SetVisible(true).
        /// </summary>
        public static void SetVisible(this tk2dBaseSprite obj, bool isVisible)
        {
            if (isVisible)
            {
                obj.SetOpacity(1);
            }
            else
            {
                obj.SetOpacity(0);
            }
        }
        
        public static void SetVisible(this tk2dTextMesh obj, bool isVisible)
        {
            if (isVisible)
            {
                obj.SetOpacity(1);
            }
            else
            {
                obj.SetOpacity(0);
            }
        }

        /// <summary>
        /// Both state sprites are changed, so the button looks the same in whichever state it is
        /// shown.
        /// </summary>
        public static void SetVisible(this tk2dUIUpDownButton obj, bool isVisible)
        {
            if (isVisible)
            {
                obj.upStateGO.baseSprite().SetOpacity(1);
                obj.downStateGO.baseSprite().SetOpacity(1);
            }
            else
            {
                obj.upStateGO.baseSprite().SetOpacity(0);
                obj.downStateGO.baseSprite().SetOpacity(0);
            }
        }

        public static void SetVisible(this tk2dUIToggleButton obj, bool isVisible)
        {
            if (isVisible)
            {
                obj.onStateGO.baseSprite().SetOpacity(1);
                obj.offStateGO.baseSprite().SetOpacity(1);
            }
            else
            {
                obj.onStateGO.baseSprite().SetOpacity(0);
                obj.offStateGO.baseSprite().SetOpacity(0);
            }
        }

        public static float GetOpacity(this tk2dTextMesh obj)
        {
            return obj.color.a;
        }

        public static float GetOpacity(this tk2dBaseSprite obj)
        {
            return obj.color.a;
        }

        /// <summary>
        /// Reads the up state, which SetOpacity writes together with the down state.
        /// </summary>
        public static float GetOpacity(this tk2dUIUpDownButton obj)
        {
            return obj.upStateGO.baseSprite().color.a;
        }

        /// <summary>
        /// Like the up/down overload, this reads only the on state.
        /// </summary>
        public static float GetOpacity(this tk2dUIToggleButton obj)
        {
            return obj.onStateGO.baseSprite().color.a;
        }

        /// <summary>
        /// Keeps RGB and replaces only alpha. Commit applies the pending colour change to the text
        /// mesh.
        /// </summary>
        public static void SetOpacity(this tk2dTextMesh obj, float opacity)
        {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, opacity);
            obj.Commit();
        }

        /// <summary>
        /// Keeps RGB and replaces only alpha. Unlike the text mesh overload, this one makes no
        /// Commit call.
        /// </summary>
        public static void SetOpacity(this tk2dBaseSprite obj, float opacity)
        {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, opacity);
        }
        
        public static void SetOpacity(this tk2dUIUpDownButton obj, float opacity)
        {
            obj.upStateGO.baseSprite().SetOpacity(opacity);
            obj.downStateGO.baseSprite().SetOpacity(opacity);
        }

        public static void SetOpacity(this tk2dUIToggleButton obj, float opacity)
        {
            obj.onStateGO.baseSprite().SetOpacity(opacity);
            obj.offStateGO.baseSprite().SetOpacity(opacity);
        }


        /// <summary>
        /// Replaces the whole colour of both state sprites, alpha included, so it overrides any
        /// opacity set earlier.
        /// </summary>
        public static void SetColor(this tk2dUIUpDownButton obj, Color color)
        {
            obj.upStateGO.baseSprite().color = color;
            obj.downStateGO.baseSprite().color = color;
        }

        public static void SetColor(this tk2dUIToggleButton obj, Color color)
        {
            obj.onStateGO.baseSprite().color = color;
            obj.offStateGO.baseSprite().color = color;
        }


        /// <summary>
        /// Sets R, G and B to the same value, which gives a grey tint from black at 0 to white at
        /// 1, and keeps the current alpha.
        /// </summary>
        public static void SetBrightness(this tk2dBaseSprite obj, float brightness)
        {
            obj.color = new Color(brightness, brightness, brightness, obj.color.a);
        }

        /// <summary>
        /// Each state sprite keeps its own alpha, read separately, so the two alphas can still
        /// differ after this call.
        /// </summary>
        public static void SetBrightness(this tk2dUIUpDownButton obj, float brightness)
        {
            tk2dBaseSprite objUp = obj.upStateGO.baseSprite();
            tk2dBaseSprite objDown = obj.downStateGO.baseSprite();
            objUp.color = new Color(brightness, brightness, brightness, objUp.color.a);
            objDown.color = new Color(brightness, brightness, brightness, objDown.color.a);
        }

        public static void SetBrightness(this tk2dUIToggleButton obj, float brightness)
        {
            tk2dBaseSprite objOn = obj.onStateGO.baseSprite();
            tk2dBaseSprite objOff = obj.offStateGO.baseSprite();
            objOn.color = new Color(brightness, brightness, brightness, objOn.color.a);
            objOff.color = new Color(brightness, brightness, brightness, objOff.color.a);
        }


        /// <summary>
        /// Toggles only the BoxCollider, and the GameObject and its sprites stay as they are. It
        /// throws if no BoxCollider is attached.
        /// </summary>
        public static void SetEnabled(this tk2dUIItem obj, bool isEnabled)
        {
            obj.GetComponent<BoxCollider>().enabled = isEnabled;
        }

        public static bool GetEnabled(this tk2dUIItem obj)
        {
            return obj.GetComponent<BoxCollider>().enabled;
        }
        
        public static void SetEnabled(this tk2dUIBaseItemControl obj, bool isEnabled)
        {
            obj.GetComponent<BoxCollider>().enabled = isEnabled;
        }
        
        public static bool GetEnabled(this tk2dUIBaseItemControl obj)
        {
            return obj.GetComponent<BoxCollider>().enabled;
        }

        /// <summary>
        /// Unity's GetComponent returns null when the component is absent, and the button overloads
        /// above then throw on first use of that null.
        /// </summary>
        public static tk2dSprite sprite(this GameObject obj)
        {
            return obj.GetComponent<tk2dSprite>();
        }

        public static tk2dSprite sprite(this MonoBehaviour obj)
        {
            return obj.GetComponent<tk2dSprite>();
        }

        public static tk2dBaseSprite baseSprite(this GameObject obj)
        {
            return obj.GetComponent<tk2dBaseSprite>();
        }

        public static tk2dBaseSprite baseSprite(this MonoBehaviour obj)
        {
            return obj.GetComponent<tk2dBaseSprite>();
        }

        public static tk2dSlicedSprite slicedSprite(this GameObject obj)
        {
            return obj.GetComponent<tk2dSlicedSprite>();
        }

        public static tk2dSlicedSprite slicedSprite(this MonoBehaviour obj)
        {
            return obj.GetComponent<tk2dSlicedSprite>();
        }

        /// <summary>
        /// Follows the same null-when-absent rule for StorageProperties.
        /// </summary>
        public static StorageProperties properties(this GameObject obj)
        {
            return obj.GetComponent<StorageProperties>();
        }

        public static StorageProperties properties(this MonoBehaviour obj)
        {
            return obj.GetComponent<StorageProperties>();
        }

        /// <summary>
        /// These accessors return world-space transform positions, not local positions.
        /// </summary>
        public static float GetX(this GameObject obj)
        {
            return obj.transform.position.x;
        }

        public static float GetX(this MonoBehaviour obj)
        {
            return obj.transform.position.x;
        }

        public static float GetY(this GameObject obj)
        {
            return obj.transform.position.y;
        }

        public static float GetY(this MonoBehaviour obj)
        {
            return obj.transform.position.y;
        }

        public static float GetZ(this GameObject obj)
        {
            return obj.transform.position.z;
        }

        public static float GetZ(this MonoBehaviour obj)
        {
            return obj.transform.position.z;
        }
    }
}
