/*
 * Supplier states numbered zero to three, Idle through Leave.
 */
using UnityEngine;
using DG.Tweening;
using EaseEquations;

internal enum SupplierUnitStatus
{
  Idle = 0,
    WalkToWait = 1,
    Wait = 2,
    Leave = 3,
    }
