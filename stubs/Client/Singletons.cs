// Stand-in for the maker's shared singleton bases (zfMonoBehaviourSingleton, MonoBehaviourSingleton): the live scene object of a type, created when missing.
using System;
using UnityEngine;

public class zfMonoBehaviourSingleton<T> : MonoBehaviour where T : class
{
    public static T Instance => SceneSingleton.Get<T>();
    public static T _ => Instance;
}

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : class
{
    public static T Instance => SceneSingleton.Get<T>();
    public static T _ => Instance;
}

static class SceneSingleton
{
    internal static T Get<T>() where T : class
    {
        var live = UnityEngine.Object.FindObjectOfType<T>();
        if (live == null && !typeof(T).IsAbstract && !typeof(T).IsInterface)
            live = (T)Activator.CreateInstance(typeof(T), nonPublic: true);
        return live;
    }
}
