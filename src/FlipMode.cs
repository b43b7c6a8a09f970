/*
 * Flip direction; RightToLeft is zero and LeftToRight is one by default.
 */
using UnityEngine;

public enum FlipMode {
	RightToLeft, LeftToRight
}
