using UnityEngine;
using System.Collections;

namespace Galrovio {
	/**********************************************
	  * @class GlobalSystem
	  *
	  * Global System
	  * Use to hold global objects
	  * 
	**********************************************/
	public class GlobalSystem: MonoBehaviour
	{
		private static GlobalSystem _sharedInstance;
		
		private Hashtable hashtable = new Hashtable();
		
		/**********************************************
	      * @function GetName
		  * Summary: get object by name
		  *
		  * @param {String} name
		**********************************************/
		public static T GetName<T>(string name)
		{
			// A missing name yields null, which fails the cast when T is a value type.
			return (T)SharedManager().hashtable[name];
		}
		
		/**********************************************
	      * @function SetName
		  * Summary: set object by (unity) object
		  *
		  * @param {String} name
		  * @param {UnityEngine.Object} object
		**********************************************/
		public static void SetName(string name, UnityEngine.Object obj)
		{
			if( SharedManager().hashtable.ContainsKey(name)){
				Debug.Log("GlobalSystem - Overwriting instance name: " + name);
			}
			SharedManager().hashtable[name] = obj;
			// The object name shows how many entries are registered, for inspection in the
			// hierarchy.
			SharedManager().gameObject.name = "_Global System: "+SharedManager().hashtable.Count;
		}
		
		/**********************************************
	      * @function RemoveName
		  * Summary: remove object by name
		  *
		  * @param {String} name
		**********************************************/
		public static void RemoveName(string name){
			// Skips work when no instance exists or outside play mode, so removal during teardown
			// does not create a new registry object.
			if(_sharedInstance == null || !Application.isPlaying){
				return;	
			}
			if( SharedManager().hashtable.ContainsKey(name)){
				SharedManager().hashtable.Remove(name);
				SharedManager().gameObject.name = "_Global System: "+SharedManager().hashtable.Count;
			}else{
				Debug.Log("Global System - Unable to remove (key not found)");
			}
		}
		
		/**********************************************
	      * @function SharedManager
		  * Summary: get current instance of GlobalSystem
		**********************************************/
	    private static GlobalSystem SharedManager()
	    {       
	        // Created on first use, so no scene setup is needed; OnDestroy clears the reference so
	        // the next call builds a fresh one.
	        if (_sharedInstance == null)
	        {
	            GameObject go = new GameObject("_Global System");
	            _sharedInstance = go.AddComponent<GlobalSystem>();
	        }
	
	        return _sharedInstance;
	    }
	
		void OnDestroy(){
			_sharedInstance = null;	
		}
	}
}
