/*
 * Wraps an ArrayList of tag names in insertion order. TagsChecker uses it to track opening and
 * closing tags.
 */
using System;
using System.Collections;


namespace TorneBex.DJTool.code.util
{
    public class TagsList
    {
        private ArrayList data;
        public TagsList()
        {
            data = new ArrayList();
        }
        public void add(String str)
        {
            data.Add(str);
        }
        public String get(int index)
        {
            // Only the upper bound is checked. A negative index reaches the ArrayList and throws.
            if (index < data.Count)
            {
                return data[index] as String;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Removes only the first equal entry and reports whether one existed, so two open "div"
        /// entries need two removals.
        /// </summary>
        public bool remove(String str)
        {
            if (data.IndexOf(str) == -1)
            {
                return false;
            }
            data.Remove(str);
            return true;
        }
        public void remove(int index)
        {
            data.RemoveAt(index);
        }

        public int Size
        {
            get{ return data.Count;}
            
        }
    }

}
