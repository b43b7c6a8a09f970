/*
 * Four group layer kinds with implicit values zero to three.
 */
using UnityEngine;
using UnityEngine.Rendering;

public enum SortingGroupLayer
{
    Decoration,
    WallDeco,
    Wallpaper,
    Wall,
}
