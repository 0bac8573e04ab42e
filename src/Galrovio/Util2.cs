/*
 * Static helpers for screen measurements against a 480-by-360 reference, pausing, persisted
 * cool-down timers, list comparison, collider and sprite geometry, plus thin forwards to
 * ScheduleSystem and TransitionSystem. The screen size properties share one cached tk2dCamera,
 * which is found on first use. Timers store their last trigger time through SaveSystem, under the
 * timer name, as seconds since a fixed reference date. TimerCheck* reads a timer and can restart
 * it, while TimerTimeLeft* only reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Galrovio
{
    public static class Util2
    {
        #region Properties
        public const float iPhone4WidthRatio = 1.5f;
        public const float iPhone5WidthRatio = 1.775f;
        public const float iPadWidthRatio = 1.3333334f;

        public static Vector2 iPhone4LandscapeResolution {
            get { return new Vector2(480, 360); }
        }

        /// <summary>
        /// Aspect ratio from the device's pixel size; a 1136x640 screen gives 1.775.
        /// </summary>
        public static float screenWidthRatio {
            get {
                return ((float)Screen.width / (float)Screen.height);
            }
        }

        /// <summary>
        /// Aspect ratio relative to 1.5: a 1.775 screen gives about 1.183, and a 1.5 screen gives
        /// 1.
        /// </summary>
        public static float screenWidthMultiplier {
            get {
                float result = screenWidthRatio / iPhone4WidthRatio;
                return result;
            }
        }

        /// <summary>
        /// Camera-space width beyond the 480 reference. With no tk2dCamera, screenWidth is 0, so
        /// this becomes -480.
        /// </summary>
        public static float screenWidthDiff {
            get {
                float result = screenWidth - iPhone4LandscapeResolution.x;
                return result;
            }
        }

        /// <summary>
        /// Scales a reference length by the extra width: widthOrY=480 with a 568-wide camera gives
        /// (480+88)/480 ≈ 1.183.
        /// </summary>
        public static float ScreenWidthDiffMultiplier(float widthOrY) {
            float result = widthOrY + screenWidthDiff;
            return result / widthOrY;
        }

        /// <summary>
        /// Width of the camera's ScreenExtents. The camera is searched for only while the cached
        /// field is null. Unity reports a destroyed object as null, so a camera replaced after a
        /// scene change is found again. Returns 0 when no tk2dCamera exists.
        /// </summary>
        public static float screenWidth {
            get {
                if (theTk2dCamera == null)
                {
                    theTk2dCamera = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
                }
                if (theTk2dCamera != null)
                {
                    Rect screenExtents = theTk2dCamera.ScreenExtents;
                    return (screenExtents.xMax - screenExtents.xMin);
                }
                return 0;
            }
        }

        public static float screenHeight {
            get {
                if(theTk2dCamera == null)
                {
                    theTk2dCamera = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
                }
                if (theTk2dCamera != null)
                {
                    Rect screenExtents = theTk2dCamera.ScreenExtents;
                    return screenExtents.yMax - screenExtents.yMin;
                }
                return 0;
            }
        }

        /// <summary>
        /// Cache shared by screenWidth and screenHeight.
        /// </summary>
        private static tk2dCamera theTk2dCamera;
        #endregion


        public delegate void Selector();


        /// <summary>
        /// Toggles between stopped and normal time and returns true when it has just paused. Any
        /// scale other than exactly 1, such as 0.5, counts as paused and is reset to 1.
        /// </summary>
        public static bool PauseGame() {
            if (Time.timeScale == 1) {
                Time.timeScale = 0;
                return true;
            }else{
                Time.timeScale = 1;
                return false;
            }
        }

        /// <summary>
        /// Checks if timer is True.
        /// </summary>
        /// <returns><c>true</c>, if timer duration is surpassed, <c>false</c> otherwise.</returns>
        /// <param name="timerName">Timer name.</param>
        /// <param name="timeInHour">Time in hour.</param>
        public static bool TimerCheckHour(string timerName, float timeInHour)
        {
            // Converts hours to seconds, so 0.5 becomes a 1800 second interval.
            return TimerCheckSec(timerName, timeInHour * 3600);
        }

        public static bool TimerCheckMin(string timerName, float timeInMin)
        {
            return TimerCheckSec(timerName, timeInMin * 60);
        }


        /// <summary>
        /// A missing key reads as -1, which makes the difference huge, so a new timer passes on its
        /// first check. The current time is saved only when the check passes, so the interval
        /// restarts at that moment, and failed checks leave it running. Example: saved 100, now
        /// 130, timeInSec 60 gives a difference of 30 and returns false.
        /// </summary>
        public static bool TimerCheckSec(string timerName, float timeInSec)
        {
            double lastTime = SaveSystem.GetDouble(timerName, -1);
            double currTime = DateTime.UtcNow.Subtract(new DateTime(2013, 1, 1)).TotalSeconds;
            double timeDiff = currTime - lastTime;

            Debug.Log("Timer - " + timerName + " - " + timeDiff + " sec");

            if (timeDiff >= timeInSec)
            {
                SaveSystem.SetDouble(timerName, currTime, -1);
                Debug.Log("Timer duration: " + timeInSec + " - True");
                return true;
            } else {
                Debug.Log("Timer duration: " + timeInSec + " - False");
                return false;
            }
        }

        /// <summary>
        /// Converts hours to seconds for the lookup and the seconds left back to hours, so 1800
        /// seconds left returns 0.5.
        /// </summary>
        public static double TimerTimeLeftInHour(string timerName, float timeInHour)
        {
            return TimerTimeLeftInSec(timerName, timeInHour * 3600) / 3600;
        }

        public static double TimerTimeLeftInMin(string timerName, float timeInMin)
        {
            return TimerTimeLeftInSec(timerName, timeInMin * 60) / 60;
        }

        /// <summary>
        /// Reads the same stored value as TimerCheckSec but never writes it. Saved 100, now 130 and
        /// timeInSec 60 leave 30 seconds. Once the interval has passed, it returns 0 instead of a
        /// negative number.
        /// </summary>
        public static double TimerTimeLeftInSec(string timerName, float timeInSec)
        {
            double lastTime = SaveSystem.GetDouble(timerName, -1);
            double currTime = DateTime.UtcNow.Subtract(new DateTime(2013, 1, 1)).TotalSeconds;
            double timeDiff = currTime - lastTime;
            double timeLeft = timeInSec - timeDiff;

            Debug.Log(timerName + " - Timer Time Left: " + timeLeft + " sec");

            if (timeDiff >= timeInSec)
            {
                return 0;
            }else{
                return timeLeft;
            }
        }

        /// <summary>
        /// Compares in order with the default equality comparer. Two nulls or the same list count
        /// as equal, and one null alone does not.
        /// </summary>
        public static bool ArraysEqual<T>(IList<T> a1, IList<T> a2)
        {
            if (ReferenceEquals(a1, a2))
                return true;
            
            if (a1 == null || a2 == null)
                return false;
            
            if (a1.Count != a2.Count)
                return false;
            
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a1.Count; i++)
            {
                if (!comparer.Equals(a1[i], a2[i])) return false;
            }
            return true;
        }

        public static Rect GetBoxColliderRect(BoxCollider box) {
            // The centre in world space, and the size scaled by the world scale. A rotated
            // transform gives a wrong Rect.
            var colliderPosition = box.transform.TransformPoint(box.center);
            var colliderSize = Vector3.Scale(box.size, box.transform.lossyScale);
            // Rect takes its lower-left corner, so half the size is subtracted from the centre:
            // centre (2,3) with size (4,2) gives Rect(0,2,4,2). z is ignored.
            var colliderPosition2D = new Vector2(colliderPosition.x - colliderSize.x / 2, colliderPosition.y - colliderSize.y / 2);
            
            return new Rect(colliderPosition2D.x, colliderPosition2D.y, colliderSize.x, colliderSize.y);
        }
        
        public static float SpriteWidth(MonoBehaviour obj) {
            return Util2.SpriteWidth(obj.gameObject);
        }
        
        /// <summary>
        /// The absolute value keeps the width non-negative even if the bounds report a negative
        /// size. It throws if no tk2dBaseSprite is attached.
        /// </summary>
        public static float SpriteWidth(GameObject obj) {
            var sprite = obj.GetComponent<tk2dBaseSprite>();
            return Math.Abs(sprite.GetBounds().size.x);
        }
        
        public static float SpriteHeight(MonoBehaviour obj) {
            return Util2.SpriteHeight(obj.gameObject);
        }
        
        public static float SpriteHeight(GameObject obj) {
            var sprite = obj.GetComponent<tk2dBaseSprite>();
            return Math.Abs(sprite.GetBounds().size.y);
        }

        #region Scheduling

        public static bool ContainsSelector(Action selector) {
            return ScheduleSystem.ContainsSelector(selector);
        }

        /// <summary>
        /// Forwards to ScheduleSystem. By default it repeats with GalrovioConstants.kRepeatForever,
        /// with isRealTime false and deleteOnLevelChange true.
        /// </summary>
        public static void Schedule(Action selector, float interval = 0f, float delay = 0f, uint repeat = GalrovioConstants.kRepeatForever, bool isRealTime = false, bool deleteOnLevelChange = true)
        {
            ScheduleSystem.Schedule(selector, interval, delay, repeat, isRealTime, deleteOnLevelChange);
        }
        
        public static void ScheduleOnce(Action selector, float delay, bool isRealTime = false, bool deleteOnLevelChange = true) {
            ScheduleSystem.ScheduleOnce(selector, delay, isRealTime, deleteOnLevelChange);
        }

        public static void scheduleOnceWithDuplicates(Action selector, float delay, bool isRealTime = false, bool deleteOnLevelChange = true) {
            ScheduleSystem.scheduleOnceWithDuplicates(selector, delay, isRealTime, deleteOnLevelChange);
        }

        public static void ScheduleForDuration(Action selector, float duration, float interval = 0f, bool isRealTime = false, bool deleteOnLevelChange = true) {
            ScheduleSystem.ScheduleForDuration(selector, duration, interval, isRealTime, deleteOnLevelChange);
        }

        public static void Unschedule(Action selector) {
            ScheduleSystem.Unschedule(selector);
        }

        #endregion Scheduling

        
        #region Transition
        
        /// <summary>
        /// Always uses a linear fade-in and fade-out with a duration value of 0.3.
        /// </summary>
        public static void TransitionScene(string scene) {
            TransitionSystem.TransitionScene(TransitionType.FadeInLinear, TransitionType.FadeOutLinear, scene, 0.3f);
        }
        
        #endregion
        
        #region Objects
        
        /// <summary>
        /// FindObjectsOfTypeAll also returns inactive objects. The filter keeps only objects that
        /// are active in the hierarchy, are their own root and lack a DontDestroyOnLoad component.
        /// The HashSet holds each object at most once.
        /// </summary>
        public static HashSet<GameObject> GetAllSceneObjects() {
            var allObjects = UnityEngine.Object.FindObjectsOfTypeAll(typeof(GameObject));
            var finalList = new HashSet<GameObject>();


            foreach (GameObject obj in allObjects) {
                if (obj.activeInHierarchy && obj.transform.root == obj.transform && obj.GetComponent<DontDestroyOnLoad>() == null) {

                    finalList.Add(obj);
                }
            }
            
            return finalList;
        }
        #endregion
    }
}
