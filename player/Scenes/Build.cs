// Small helpers for the scene builders.
using UnityEngine;

public static class Build
{
    public static GameObject Obj(string name, GameObject parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }
}
