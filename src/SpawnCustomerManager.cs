/*
 * Customer kinds start at zero; both point enums start at one, so their default of zero has no
 * name.
 */
using UnityEngine;
using DG.Tweening;

public enum CustomerType
{
  Normal = 0,
    Coin = 1,
    RealCoin = 2,
    Exp = 3,
    NoTable = 4
    }

internal enum CustomerStartPointType
{
  kA = 1,
    kB = 2,
    kC = 3,
    }

internal enum CustomerEndPointType
{
  kA = 1,
    kB = 2,
    }
