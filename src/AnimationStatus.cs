/*
 * Names the animation a character plays, fixed at zero to five.
 */
using UnityEngine;

public enum AnimationStatus
{
	Idle = 0,
	Walk = 1,
	Sit = 2,
	Eat = 3,
	Happy = 4,
	Serve = 5,
}
