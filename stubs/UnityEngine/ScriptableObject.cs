// Stand-in for UnityEngine.ScriptableObject: data assets, made by CreateInstance or loaded by Resources.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.FillDefaults(so);
            Engine.Awaken(so);
            return so;
        }
    }
}
