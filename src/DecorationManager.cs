/*
 * Enums for decoration drawing order and facing; both direction enums reserve zero for None.
 */
using UnityEngine;
using DG.Tweening;

public enum SpriteSortingLayer
{
  DecorationBack,
    Character,
    DecorationFront,
}

public enum WallDecorationDirection
{
  None = 0,
    Left = 1,
    Right = 2,
}

public enum DecorationDirection
{
  None = 0,
    LeftTop = 1,
    RightTop = 2,
    LeftBottom = 3,
    RightBottom = 4,
}
