/*
 * Preloads assets at startup. Awake calls Resources.Load on every path in pathList. When
 * instantiateOnAwake is set, it also instantiates each listed prefab, and each path that loads as
 * a GameObject, as an inactive child of a new "Dead Resources" object. That object is then
 * destroyed if destroyAfterLoad is set. Afterwards Time.timeScale is put back as it was, and the
 * elapsed real time is logged.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("My Components/ResourcesLoader")]
public class ResourcesLoader : MonoBehaviour
{
    public bool instantiateOnAwake = true;
    public bool destroyAfterLoad = true;
    public List<GameObject> prefabList = new List<GameObject>();
    public List<AudioClip> audioList = new List<AudioClip>();
    public List<string> pathList = new List<string>();

    void Awake()
    {
        // Saved here and written back at the end, so the timeScale after loading is the one from
        // before it.
        float ts = Time.timeScale;
        // realtimeSinceStartup is unaffected by timeScale, so the logged duration is wall-clock
        // time.
        float loadingTime = Time.realtimeSinceStartup;
        foreach(string path in pathList){
            Resources.Load(path);
        }
        if(instantiateOnAwake)
        {
            GameObject deadResources = new GameObject("Dead Resources");
            foreach(GameObject prefab in prefabList)
            {
                GameObject clone = (GameObject)Instantiate(prefab);
                clone.transform.parent = deadResources.transform;
                // The clones are deactivated so that they neither render nor run Update while
                // parked.
                clone.SetActive(false);
            }
            foreach(string path in pathList){
                // Only prefabs are copied; other or missing resources were loaded above.
                GameObject prefab = Resources.Load(path) as GameObject;
                if(prefab == null) continue;
                GameObject clone = (GameObject)Instantiate(prefab);
                clone.transform.parent = deadResources.transform;
                clone.SetActive(false);
            }
            if(destroyAfterLoad)
            {
                // Destroying the holder also removes every clone parented under it.
                Destroy(deadResources);
            }
        }
        Time.timeScale = ts;
        float delta = Time.realtimeSinceStartup-loadingTime;
        Debug.Log("Resources Load: "+delta+" Seconds");
    }
}
