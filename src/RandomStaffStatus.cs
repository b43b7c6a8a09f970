/*
 * Staff states numbered zero to four as listed, ending with Leave.
 */
using UnityEngine;
using DG.Tweening;
using EaseEquations;

internal enum RandomStaffStatus
  {
    Idle = 0,
    WalkToWait = 1,
    Wait = 2,
    ResponseAnimation = 3,
    Leave = 4
    }
