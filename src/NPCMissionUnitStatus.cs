/*
 * States of a mission character, numbered zero to six as listed.
 */
using UnityEngine;
using DG.Tweening;
using EaseEquations;

internal enum NPCMissionUnitStatus
  {
    Idle = 0,
    WalkToRestaurant = 1,
    RandomWalk = 2,
    LoopStatus = 3,
    Happy = 4,
    WalkToDoor = 5,
    Leave = 6,
  }
