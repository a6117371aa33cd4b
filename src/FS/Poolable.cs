using UnityEngine;

/// <summary>
/// An object ObjectPool hands out; it counts as free while it is not active.
/// </summary>
public interface Poolable
{
    void Init();
    void SetActive(bool active);
    bool IsActive();
    void Return();
}

public static class NullExtensions
{
    /// <summary>
    /// Null test that also counts a destroyed engine object as null.
    /// </summary>
    public static bool IsNull(this object obj)
    {
        return obj == null || (obj is Object unityObject && unityObject == null);
    }

    public static bool IsNotNull(this object obj)
    {
        return !obj.IsNull();
    }
}
