/*
 * Stand-in for the Unity engine, which is not rebuilt here: objects that hold what is set on them,
 * a hierarchy of game objects and their components, textures that keep their pixels, and the
 * clock and keys that the host sets each frame. Nothing is drawn. Destroy takes effect at once,
 * and every live object can be found by type, as the game's loaded data is.
 */
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        private static readonly List<Object> _live = new();

        public Object() => _live.Add(this);

        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Destroying a component only drops it from the live list here, so its game object still
        /// lists it and GetComponent still returns it; Unity removes a destroyed component from its
        /// game object.
        /// </summary>
        public static void Destroy(Object target)
        {
            _live.Remove(target);
            if (target is not GameObject gameObject) return;
            gameObject.transform.SetParent(null);
            foreach (var component in gameObject.Components) _live.Remove(component);
            while (gameObject.transform.childCount > 0) Destroy(gameObject.transform.GetChild(0).gameObject);
        }

        // Scenes are not loaded here, so every object already outlives them.
        public static void DontDestroyOnLoad(Object target) { }

        internal static T[] FindAll<T>() => _live.OfType<T>().ToArray();
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>();
    }

    public class ScriptableObject : Object { }

    public sealed class Sprite : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        private bool _active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Of the types passed in, this stub adds only RectTransform, which stands in for the
            // Transform; Unity adds a component of every listed type.
            transform = components.Contains(typeof(RectTransform)) ? AddComponent<RectTransform>() : AddComponent<Transform>();
        }

        public Transform transform { get; }
        public bool activeSelf => _active;

        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new();

        public Transform parent { get; private set; }
        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition, offsetMin, offsetMax;
    }

    public sealed class Canvas : Component
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => new(0, 0);
        public static Vector2 one => new(1, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new(1, 1, 1);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        // Set by the host each frame.
        public static float unscaledTime { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        // The keys pressed this frame, set by the host.
        public static readonly HashSet<KeyCode> KeysDown = new();

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }

    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point, Bilinear }

    public enum TextureWrapMode { Repeat, Clamp }

    [Flags]
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public sealed class Texture2D : Object
    {
        private Color32[] _pixels;

        /// <summary>
        /// This stub ignores textureFormat and mipChain and keeps plain Color32 pixels, while Unity
        /// builds the texture in the given format, with mipmaps when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => _pixels = new Color32[width * height];

        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        // Uploads the pixels to the graphics card, which there is none of here.
        public void Apply() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        internal Scene(int buildIndex) => this.buildIndex = buildIndex;

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// This stub returns a scene for any index; Unity returns a valid scene only when the scene
        /// at that build index is loaded.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) => new(buildIndex);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        public Type type;

        public enum Type { Simple, Sliced }
    }

    public sealed class RawImage : Graphic
    {
        public Texture2D texture;
    }

    public sealed class Button : Component
    {
        public ButtonClickedEvent onClick = new();

        public sealed class ButtonClickedEvent : Events.UnityEvent { }
    }

    public sealed class LayoutElement : Component
    {
        public float preferredHeight;
    }

    public sealed class GraphicRaycaster : Component { }

    public sealed class RectMask2D : Component { }

    public sealed class ScrollRect : Component
    {
        public RectTransform content;
        public bool horizontal;
    }

    public sealed class VerticalLayoutGroup : Component
    {
        public float spacing;
        public bool childForceExpandHeight = true;
    }

    public sealed class ContentSizeFitter : Component
    {
        public FitMode verticalFit;

        public enum FitMode { Unconstrained, MinSize, PreferredSize }
    }
}
