/*
 * Searches a transform's hierarchy depth-first for a child by name. It first tries Find on the
 * parent, then recurses into each child in order, and returns null when nothing matches.
 */
using UnityEngine;

public static class TransformFindChildExtension
{
    static public Transform FindChildRecursively( this Transform parent,string name )
    {
        Transform result = parent.Find(name);
        if( result != null )
            return result;
        foreach ( Transform child in parent )
        {
            result = child.FindChildRecursively(name);
            if( result != null )
                return result;
        }
        return null;
    }
}
