// Stand-in for UnityEngine.Resources: assets read from JSON files under the Resources folder beside the build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Object.all) if (o is T t && !o.destroyed) list.Add(t);
            return list.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object => ResourceLoader.LoadAll<T>(path);
        public static T Load<T>(string path) where T : Object => ResourceLoader.Load(path, typeof(T)) as T;
        public static Object Load(string path) => ResourceLoader.Load(path, typeof(Object));

        internal static void Reset() => ResourceLoader.Reset();
    }
}
