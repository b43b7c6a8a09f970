/*
 * Four sorting layer names with implicit values zero to three, starting at Bg.
 */
using UnityEngine;
using UnityEngine.Rendering;

public enum SortingLayerName
{
    Bg,
    Wall,
    WallPaper,
    Default
}
