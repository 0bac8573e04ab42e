using UnityEngine;
using System.Collections;

namespace Galrovio{
	/**********************************************
	  * @class InputSystem
	  *
	  * Manages all Input related tasks
	  * manages multi-touch and gestures (USUALLY)
	  * And axes input (KEY, MOUSE BUTTON)
	  * Mouse emulation for tap and drag and drop
	  * 
	**********************************************/
	public class _Touch {
	
	    // unity properities fingerId, position, deltaPosition, deltaTime, tapCount, phase
	    public readonly int fingerId; //	The unique index for a touch.
	    public Vector2 position; //	The position of the touch in pixel coordinates.
	    public Vector2 deltaPosition; //	The position delta since last change.
	
	    public readonly float deltaTime; //	Amount of time that has passed since the last state change.
	    public readonly int tapCount; //	The iPhone tap count associated with the given finger
	    public readonly TouchPhase phase; //	Describes the phase of the touch.
	
	    /**********************************************
	      * @function _touch
	      * Summary: create new touch object
	      * @param {int} id: finger id
	      * @param {Vector2} pos: position
	      * @param {Vector2} dpos: delta position
	      * @param {float} dt: delta time
	      * @param {int} tc: tap count
	      * @param {TouchPhase} ph: phase
	    **********************************************/
	    public _Touch(int id, Vector2 pos, Vector2 dpos, float dt, int tc, TouchPhase ph){
	        fingerId = id;
	        position = pos;
	        deltaPosition = dpos;
	        deltaTime = dt;
	        tapCount = tc;
	        phase = ph;
	    }
	    
	    public _Touch(Touch t){
	    	fingerId = t.fingerId;
	        position = t.position;
	        deltaPosition = t.deltaPosition;
	        deltaTime = t.deltaTime;
	        tapCount = t.tapCount;
	        phase = t.phase;
	    }
	    
	    /**********************************************
	      * @function get previousPosition
	      * Summary: get the previous position from delta
	    **********************************************/
	    public Vector2 previousPosition {
	        get {
	            // Position before the last move, in the same scaled units as position once the
	            // input layer has converted it.
	            return position - deltaPosition;
	        }
	    }
	}
	
	
	public class _Axis {
		
		public float val;
		public bool up;
		public bool down;
	}
	
	
	public class InputSystem: MonoBehaviour
	{
		public string[] emulatedAxes = new string[0];
		
		public static Hashtable axes = null;
		public static bool enableAxesPolling = true;
		
		// touches array pri
		private static _Touch[] _touches = null;
		
		
		// emulated multi-touch info (mouse mostly)
		private static Vector2 previousMousePosition;
		private static Vector2 deltaMousePosition;
		private static float deltaMouseTime;
		private static int mouseTapCount;
		private static TouchPhase mousePhase;
		
		// for double click
		private static float mouseTapTime;
		private static Vector2 mouseTapPosition;
		
		// singleton stuff
		private static InputSystem _sharedInstance;
		/// <summary>
		/// Reused static scratch fields avoid allocating per axis every frame.
		/// </summary>
		private static float previousAxisVal; // private gc god
		private static string key;
		private static _Axis axis;
		
		/**********************************************
	      * @function Awake
	      * Summary: unity: init input listeners on object awake
	    **********************************************/
		void Awake(){
			// Registered before Poll, whose reads of touches would otherwise create another instance (and so on without end).
			_sharedInstance = this;
			// Axes must exist before the first Poll, which reads the table.
			InitAxes(emulatedAxes);
			Poll();
		}
		void Update(){
			Poll();
			gameObject.name = "_Input System: "+touches.Length;
		}
		
		/**********************************************
	      * @function TouchCount
		  * @returns {int}
	      * Summary: Get count of all touches
	      * Not sure if this is the BEST way, but we'll see
	    **********************************************/
		public static int touchCount {
			get {
				Init();
				return touches.Length;
			}
		}
		
		/**********************************************
	      * @function touches
		  * @returns {_Touch[]}
	      * Summary: all `_Touch` objects
	      * Not sure if this is the BEST way, but we'll see
	    **********************************************/
		public static _Touch[] touches {
			get {
				Init();
				return _touches;
			}
			private set {
				_touches = value;
			}
		}
		
		/**********************************************
	      * @function Init
	      * Summary: Used to allow sharedInstance (i.e. doesn't need to be added to scene)
	    **********************************************/
		private static void Init(){
			// Created on first access and kept across scene loads, so callers never add it to a
			// scene.
			if(_sharedInstance == null){
				GameObject go = new GameObject("_Input System");
				_sharedInstance = go.AddComponent<InputSystem>();
				go.AddComponent<DontDestroyOnLoad>();
			}
		}
		
		/**********************************************
	      * @function InitAxes
	      * Summary: Initalize emulated axes
	      * 
	      * @param {string[]} arr: array of axes names
	    **********************************************/
		private static void InitAxes(string[] arr){
			axes = new Hashtable();
			foreach(string str in arr){
				// Duplicate names throw here, since Hashtable.Add rejects existing keys.
				axes.Add(str, new _Axis());
			}
		}
		
		/**********************************************
	      * @function PushAxis
	      * Summary: push an axis value to a named axes
	      * 
	      * @param {string} str: name of axes
	      * @param {float} val: value of axes
	    **********************************************/
		private static void PushAxis(string str, float val){
			axis = (_Axis)axes[str];
			previousAxisVal = axis.val;
			axis.val = val;
			axis.down = false;
			axis.up = false;
			
			// A rise in value marks the axis as pressed this poll and a fall as released; equal
			// values clear both flags.
			if(previousAxisVal < axis.val){
				axis.down = true;
			}else if(previousAxisVal > axis.val){
				axis.up = true;
			}
		}
		
		/**********************************************
	      * @function GetAxis
	      * Summary: just like the unity function, but with our axes manager
	      * 
	      * @param {string} str: name of axes
	    **********************************************/
		public static float GetAxis(string str){
			// Unknown axis names fail here because the lookup returns null.
			return ((_Axis)axes[str]).val;
		}
		
		/**********************************************
	      * @function GetButton
	      * Summary: just like the unity function, but with our axes manager
	      * 
	      * @param {string} str: name of axes
	    **********************************************/
		public static bool GetButton(string str){
			return ((_Axis)axes[str]).val>0?true:false;
		}
		
		/**********************************************
	      * @function GetButtonUp
	      * Summary: just like the unity function, but with our axes manager
	      * 
	      * @param {string} str: name of axes
	    **********************************************/
		public static bool GetButtonUp(string str){
			return ((_Axis)axes[str]).up;
		}
		
		/**********************************************
	      * @function GetButtonDown
	      * Summary: just like the unity function, but with our axes manager
	      * 
	      * @param {string} str: name of axes
	    **********************************************/
		public static bool GetButtonDown(string str){
			return ((_Axis)axes[str]).down;
		}

		/**********************************************
	      * @function Poll
	      * Summary: Check all inputs
	    **********************************************/
		private static void Poll(){
			int size = 0;
			// Axis polling and mouse emulation run only in the editor or web player; elsewhere
			// only real touches are reported.
			if(Application.isEditor || Application.isWebPlayer){
				
		    	// handle axis input
		    	if(enableAxesPolling){
			    	foreach(DictionaryEntry de in axes){
			    		key = (string)de.Key;
			    		PushAxis(key, Input.GetAxis(key));
			    	}
				}
				
				// handle mouse mouseMovement
				deltaMousePosition = Input.mousePosition.ToVector2() - previousMousePosition;
				previousMousePosition = Input.mousePosition;
		        deltaMouseTime = Time.deltaTime;
		        
		        // handle left click
		        if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)){
		        	
		        	// On iPhone the mouse touch is not appended, so real touches are not
		        	// duplicated.
		        	if(Application.platform != RuntimePlatform.IPhonePlayer){
			        	size = 1;
			        }
			        
			        if(Input.GetMouseButton(0)){
			        	
			        	// check for moved/clicked
				        if(deltaMousePosition.magnitude == 0){
				        	mousePhase = TouchPhase.Stationary;
				        } else {
				        	mousePhase = TouchPhase.Moved;
				        }
				        
				    }
				    
				    // beganna
		        	if(Input.GetMouseButtonDown(0)){
		        		mousePhase = TouchPhase.Began;
		        		
		        		// handle click count
		        		if(Time.time < mouseTapTime){
		        			mouseTapCount ++;
		        			// user = stupid and moved click a little
		        			if(Vector2.Distance(mouseTapPosition, Input.mousePosition.ToVector2()) > 30){
		        				mouseTapPosition = Input.mousePosition;
		        				mouseTapCount = 0;
		        			}
		        		} else {
		        			mouseTapPosition = Input.mousePosition;
		        			mouseTapCount = 0;
		        		}
		        		mouseTapTime = Time.time + 1.0f;
		        		
		        	}
		        	// endo
		        	if(Input.GetMouseButtonUp(0)){
		        		mousePhase = TouchPhase.Ended;
		        	}
		        }
	        }
	        
	        // handle touches
	        touches = new _Touch[Input.touches.Length+size];
	        for(int i = 0; i < Input.touches.Length; i ++){
	        	touches[i] = new _Touch(Input.touches[i]);
	        	// convert to Util2 screen size
				touches[i].position = new Vector2(touches[i].position.x / Screen.width * Util2.screenWidth,
				                                  touches[i].position.y / Screen.height * Util2.screenHeight);
				touches[i].deltaPosition = new Vector2(touches[i].deltaPosition.x / Screen.width * Util2.screenWidth,
				                                       touches[i].deltaPosition.y / Screen.height * Util2.screenHeight);
	        }
	        if(size == 1){
	        	// The emulated mouse touch always sits last, after all real touches, with fingerId
	        	// 100.
	        	touches[Input.touches.Length] = new _Touch(100, // arbitrarity? 
	        	                                          Input.mousePosition.ToVector2(), 
	        	                                          deltaMousePosition, deltaMouseTime, mouseTapCount, mousePhase);
	        	// convert to Util2 screen size
				touches[Input.touches.Length].position = new Vector2(touches[Input.touches.Length].position.x / Screen.width * Util2.screenWidth,
				                                  touches[Input.touches.Length].position.y / Screen.height * Util2.screenHeight);
				touches[Input.touches.Length].deltaPosition = new Vector2(touches[Input.touches.Length].deltaPosition.x / Screen.width * Util2.screenWidth,
				                                       touches[Input.touches.Length].deltaPosition.y / Screen.height * Util2.screenHeight);
	        }
		}
		
		/**********************************************
	      * @function ClearAxes
	      * Summary: reset all buttons/axes - Not sure if I need this yet
	    **********************************************/
		private static void ClearAxes(){
			foreach(DictionaryEntry de in axes){
				((_Axis)de.Value).up = false;
				((_Axis)de.Value).down = false;
			}
		}
	}
}
