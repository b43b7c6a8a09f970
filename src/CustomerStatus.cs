/*
 * Customer states numbered zero to seven in the order they are listed.
 */
using UnityEngine;
using DG.Tweening;
using EaseEquations;

internal enum CustomerStatus
  {
    Idle = 0,
    WalkIn = 1,
    WalkToChair = 2,
    Sit = 3,
    Eat = 4,
    WaitForMore = 5,
    WalkToDoor = 6,
    WalkOut = 7,
  }
