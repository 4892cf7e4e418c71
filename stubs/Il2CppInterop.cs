/*
 * Stand-in for the Il2CppInterop runtime: the base of every game and engine object, with a pointer
 * that stands for its native address and the checked cast, and the Il2CppSystem collections that
 * the game's objects hold.
 */
namespace Il2CppInterop.Runtime.InteropTypes
{
    public abstract class Il2CppObjectBase
    {
        private static long _allocated;

        // Unique per object, as a native address is.
        public nint Pointer { get; } = (nint)Interlocked.Increment(ref _allocated);

        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppSystem.Collections.Generic
{
    using Il2CppInterop.Runtime.InteropTypes;

    public sealed class List<T> : Il2CppObjectBase
    {
        private readonly System.Collections.Generic.List<T> _items = new();

        public int Count => _items.Count;
        public T this[int index] { get => _items[index]; set => _items[index] = value; }

        public void Add(T item) => _items.Add(item);
        public bool Remove(T item) => _items.Remove(item);
        public void Clear() => _items.Clear();
    }

    public sealed class Dictionary<TKey, TValue> : Il2CppObjectBase
    {
        private readonly System.Collections.Generic.Dictionary<TKey, TValue> _items = new();

        public TValue this[TKey key] { get => _items[key]; set => _items[key] = value; }

        public System.Collections.Generic.Dictionary<TKey, TValue>.Enumerator GetEnumerator() => _items.GetEnumerator();
    }
}
