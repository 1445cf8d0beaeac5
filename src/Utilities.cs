/*
 * Static helpers for sorted list handling and backslash-separated path names. The list methods
 * sort their inputs in place, so callers' lists come back reordered. The name methods cut a path
 * down to part of its last segment.
 */
using System;
using System.Collections.Generic;


namespace JALTAVIK
{
    class Utilities
    {
        public static List<T> mergeRemoveDuplicates<T>(List<T> list1, List<T> list2)
        {
            list1.Sort();
            list2.Sort();
            List<T> outputList = new List<T>();
            if (list1.Count == 0)
            {
                // An empty side returns the other list itself, not a copy, so any duplicates
                // inside it stay.
                return list2;
            }
            if (list2.Count == 0)
            {
                return list1;
            }
            try
            {
                // Only list1's first element is tested; if the cast throws, both lists are
                // concatenated with no duplicate removal.
                IComparable doesItCompare = (IComparable)list1[0];
            }
            catch
            {
                outputList.AddRange(list1);
                outputList.AddRange(list2);
                return outputList;
            }
            int front1 = 0, front2 = 0;
            while (front1 < list1.Count || front2 < list2.Count)
            {
                if (front1 == list1.Count)
                {
                    while (front2 < list2.Count)
                    {
                        outputList.Add(list2[front2++]);
                    }
                    return outputList;
                }
                else if (front2 == list2.Count)
                {
                    while (front1 < list1.Count)
                    {
                        outputList.Add(list1[front1++]);
                    }
                    return outputList;
                }
                // Equal heads emit one copy and advance both, so only duplicates across the two
                // lists collapse: [1,2,2] with [2,3] gives [1,2,2,3].
                int comp = ((IComparable)list1[front1]).CompareTo(list2[front2]);
                if (comp < 0)
                {
                    outputList.Add(list1[front1++]);
                }
                else if (comp > 0)
                {
                    outputList.Add(list2[front2++]);
                }
                else
                {
                    outputList.Add(list1[front1++]);
                    front2++;
                }
            }
            return outputList;
        }

        public static List<T> removeDuplicates<T>(List<T> list)
        {
            if (list.Count == 0)
                return list;
            list.Sort();
            List<T> outputList = new List<T>();
            outputList.Add(list[0]);
            for (int i = 1; i < list.Count; i++)
            {
                // Compares with Equals against the last kept item, relying on the sort to make
                // equal items adjacent.
                if (!list[i].Equals(outputList[outputList.Count - 1]))
                {
                    outputList.Add(list[i]);
                }
            }
            return outputList;
        }
        public static string extractNameFolder(string folder)
        {
            char[] delim = new char[] { '_', '\\' };
            string[] breakUpFolder = folder.Split(delim);
            // For C:\data\run_07 this returns 07; a path ending in a separator yields an empty
            // string.
            return breakUpFolder[breakUpFolder.Length - 1];
        }

        public static string extractNameNC(string netCDFFile)
        {
            char[] backslash = new char[] { '\\' };
            char[] period = new char[] { '.' };
            string[] breakUpNC = netCDFFile.Split(backslash);
            string[] extractNC = breakUpNC[breakUpNC.Length - 1].Split(period);
            // Keeps the text before the first period of the file name, so C:\x\a.b.nc gives a.
            return extractNC[0];
        }
    }
}
