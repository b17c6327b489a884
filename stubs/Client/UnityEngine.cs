// Stand-in for the Unity engine (UnityEngine): scene objects, behaviours and the console log, without a renderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> live = new List<Object>();

        public string name;

        protected void Register() => live.Add(this);

        public static T FindObjectOfType<T>() where T : class => live.OfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : class => live.OfType<T>().ToArray();

        public static void Destroy(Object obj) => live.Remove(obj);
    }

    public class MonoBehaviour : Object
    {
        /// <summary>
        /// Unity does not allow behaviours created with new; here each one registers itself, so the
        /// Find methods see it.
        /// </summary>
        public MonoBehaviour() { Register(); }
    }

    public class Transform : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class GameObject : Object
    {
        public bool activeSelf { get; private set; }

        public GameObject(string name) { this.name = name; }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Debug.Log($"{name} {(value ? "shown" : "hidden")}");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
