// Stand-in for the Unity engine: only the members the store scripts call, so that they build and run without Unity.
// A coroutine runs through at once; WWW posts for real before its constructor returns; PlayerPrefs live in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Transform
    {
        public Vector3 position;

        // No parent hierarchy here: the local position is the position.
        public Vector3 localPosition
        {
            get { return position; }
            set { position = value; }
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its end before returning, so code after a yield never waits; Unity
        /// steps a coroutine across frames and returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // A WaitForSeconds or a finished WWW is passed straight on.
            while (routine.MoveNext())
            {
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public static void DontDestroyOnLoad(Component target)
        {
            target.gameObject.kept = true;
        }
    }

    public class GameObject
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal bool kept = false;
        public string name;
        public Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        /// <summary>
        /// Calls only OnEnable on an active object; Unity also calls Awake first and later Start,
        /// and neither happens here.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeSelf)
            {
                call(component, "OnEnable", null);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            activeSelf = value;
            foreach (Component component in components)
            {
                call(component, value ? "OnEnable" : "OnDisable", null);
            }
        }

        public static GameObject Find(string name)
        {
            return scene.Find(o => o.activeSelf && o.name == name);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component component in components)
            {
                received |= call(component, methodName, value);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static bool call(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return false;
            }
            method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
            return true;
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying = false;

        public void Play()
        {
            // Only sets the flag; Unity's Play also starts the clip's sound.
            isPlaying = true;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The delay is ignored, whereas in Unity yielding this pauses the coroutine for that many
        /// seconds.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public class WWW
    {
        public string text;
        public string error;

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            ByteArrayContent content = new ByteArrayContent(postData);
            foreach (DictionaryEntry header in headers)
            {
                content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
            }
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = client.PostAsync(url, content).Result;
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (AggregateException e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class Application
    {
        public static string loadedLevelName = string.Empty;

        // Drops the objects of the level before, but those kept by DontDestroyOnLoad.
        public static void LoadLevel(string name)
        {
            // Acts at once and builds none of the new level's objects; Unity completes loading in
            // the next frame and calls OnDestroy on dropped objects, which never happens here.
            loadedLevelName = name;
            foreach (GameObject o in GameObject.scene.ToArray())
            {
                if (!o.kept)
                {
                    o.SetActive(false);
                    GameObject.scene.Remove(o);
                }
            }
        }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            int value;
            values.TryGetValue(key, out value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }
}
