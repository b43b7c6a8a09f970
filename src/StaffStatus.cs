/*
 * Staff states numbered zero to three, Idle through WalkToCounter.
 */
using UnityEngine;
using DG.Tweening;
using EaseEquations;

internal enum StaffStatus
{
	  Idle = 0,
	  WalkToCustomer = 1,
	  Serve = 2,
	  WalkToCounter = 3,
	}
