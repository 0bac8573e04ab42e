/*
 * A list that stamps each added item with DateTime.Now and keeps items and stamps in two parallel
 * lists, where index i of one always pairs with index i of the other. Add appends to both lists
 * and RemoveAt removes from both, which keeps that pairing. Lookups by object use the first equal
 * match, and lookups by time scan the stamps against a target moment.
 */
using System;
using System.Collections.Generic;

namespace Galrovio
{
    public class NSTimeArray<T>
    {
        protected List<DateTime> timeArray = new List<DateTime>();
        protected List<T> objectArray = new List<T>();

        public NSTimeArray()
        {
        }


        public void Add(T obj)
        {
            objectArray.Add(obj);
            timeArray.Add(DateTime.Now);
        }

        public int Count {
            get {
                return objectArray.Count;
            }
        }

        /// <summary>
        /// Span from the first stamp to the last. It is zero when there are fewer than two items.
        /// </summary>
        public TimeSpan timeLength {
            get {
                if (timeArray.Count >= 2)
                {
                    DateTime firstTime = timeArray[0];
                    return timeArray[timeArray.Count - 1].Subtract(firstTime);
                }
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// An object not in the list gives index -1, which makes the list indexer throw. With
        /// duplicate objects, the first one's time is returned.
        /// </summary>
        public DateTime DateForObject(T obj)
        {
            int theIndex = objectArray.IndexOf(obj);
            return timeArray[theIndex];
        }

        public T this[int index]
        {
            get
            {
                return objectArray[index];
            }
        }

        /// <summary>
        /// An empty list leaves objDate at the current time, whose IndexOf is -1, so the final
        /// lookup throws. When several items share a stamp, the first item with that stamp is
        /// returned.
        /// </summary>
        public T ObjectAtDate(DateTime dateTarget)
        {
            var distance = double.MaxValue;
            DateTime objDate = DateTime.Now;

            foreach (var date in timeArray)
            {
                var newDistance = dateTarget.Subtract(date);

                if (Math.Abs(newDistance.TotalSeconds) < distance)
                {
                    distance = dateTarget.Subtract(date).TotalSeconds;
                    objDate = date;
                }
            }
            int theIndex = timeArray.IndexOf(objDate);

            return this[theIndex];
        }

        public T ObjectAtSecondsAgo(float theSecondsAgo)
        {
            // For example, theSecondsAgo=2 targets the moment two seconds before now.
            DateTime targetDate = DateTime.Now.AddSeconds(-theSecondsAgo);
            return ObjectAtDate(targetDate);
        }

        public void Remove(T obj)
        {
            // An object not in the list gives index -1, and RemoveAt then throws.
            int index = objectArray.IndexOf(obj);
            RemoveAt(index);
        }

        public void RemoveAt(int index)
        {
            objectArray.RemoveAt(index);
            timeArray.RemoveAt(index);
        }
    }

}
