/*
 * Maps a progress value to an eased number between start and end. Easing computes the change d
 * once and picks one formula per Ease. Each InOut kind splits the range at its midpoint and runs
 * Easing again with the matching in and out kinds. The three bounce kinds share Bounce.
 */
using UnityEngine;

namespace EaseEquations
{
	/// <summary>
	/// Eases from start to end as value runs from 0 to 1 (Penner's equations). Values outside 0..1
	/// are not clamped, so they extrapolate along the same curve.
	/// </summary>
	public static class EasingFunction
	{
		public static float Easing(float start, float end, float value, Ease ease)
		{
			// d is the total change, so each formula gives start at value 0 and start + d, that is
			// end, at value 1.
			float d = end - start;
			switch (ease)
			{
			case Ease.EaseInQuad:
				return start + d * value * value;
			case Ease.EaseOutQuad:
				return start - d * value * (value - 2f);
			case Ease.EaseInOutQuad:
				return InOut(start, end, value, Ease.EaseInQuad, Ease.EaseOutQuad);
			case Ease.EaseInCubic:
				return start + d * value * value * value;
			case Ease.EaseOutCubic:
				// Shifting value into -1..0 mirrors the in curve; at value 1 it becomes 0 and the
				// result is start + d.
				value--;
				return start + d * (value * value * value + 1f);
			case Ease.EaseInOutCubic:
				return InOut(start, end, value, Ease.EaseInCubic, Ease.EaseOutCubic);
			case Ease.EaseInQuart:
				return start + d * value * value * value * value;
			case Ease.EaseOutQuart:
				value--;
				return start - d * (value * value * value * value - 1f);
			case Ease.EaseInOutQuart:
				return InOut(start, end, value, Ease.EaseInQuart, Ease.EaseOutQuart);
			case Ease.EaseInQuint:
				return start + d * value * value * value * value * value;
			case Ease.EaseOutQuint:
				value--;
				return start + d * (value * value * value * value * value + 1f);
			case Ease.EaseInOutQuint:
				return InOut(start, end, value, Ease.EaseInQuint, Ease.EaseOutQuint);
			case Ease.EaseInSine:
				return start + d - d * Mathf.Cos(value * Mathf.PI / 2f);
			case Ease.EaseOutSine:
				return start + d * Mathf.Sin(value * Mathf.PI / 2f);
			case Ease.EaseInOutSine:
				return start - d / 2f * (Mathf.Cos(Mathf.PI * value) - 1f);
			case Ease.EaseInExpo:
				// 2^(10(v-1)) is 2^-10 at value 0, not 0, so value 0 returns start exactly;
				// EaseOutExpo does the same for end at 1.
				return value == 0f ? start : start + d * Mathf.Pow(2f, 10f * (value - 1f));
			case Ease.EaseOutExpo:
				return value == 1f ? end : start + d * (1f - Mathf.Pow(2f, -10f * value));
			case Ease.EaseInOutExpo:
				return InOut(start, end, value, Ease.EaseInExpo, Ease.EaseOutExpo);
			case Ease.EaseInCirc:
				// Max keeps the square root off negative numbers when value leaves 0..1, so those
				// values flatten instead of giving NaN.
				return start - d * (Mathf.Sqrt(Mathf.Max(0f, 1f - value * value)) - 1f);
			case Ease.EaseOutCirc:
				value--;
				return start + d * Mathf.Sqrt(Mathf.Max(0f, 1f - value * value));
			case Ease.EaseInOutCirc:
				return InOut(start, end, value, Ease.EaseInCirc, Ease.EaseOutCirc);
			case Ease.Spring:
				// At value 0 both the sine and value are 0; at value 1 the Pow factor and 1 -
				// value are 0, so it still runs from start to end.
				float s = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + 1.2f * (1f - value));
				return start + d * s;
			case Ease.EaseInBounce:
				// Mirrors the out bounce: at value 0, Bounce gets 1 and returns d, so the result
				// is end - d = start.
				return end - Bounce(0f, d, 1f - value);
			case Ease.EaseOutBounce:
				return start + Bounce(0f, d, value);
			case Ease.EaseInOutBounce:
				return InOut(start, end, value, Ease.EaseInBounce, Ease.EaseOutBounce);
			case Ease.EaseInBack:
				return start + d * value * value * (2.70158f * value - 1.70158f);
			case Ease.EaseOutBack:
				value--;
				return start + d * (value * value * (2.70158f * value + 1.70158f) + 1f);
			case Ease.EaseInOutBack:
				return InOut(start, end, value, Ease.EaseInBack, Ease.EaseOutBack);
			case Ease.EaseInElastic:
				// Outside the open range 0..1 the clamped Lerp pins the result to start or end, so
				// elastic does not extrapolate.
				return value <= 0f || value >= 1f ? Mathf.Lerp(start, end, Mathf.Clamp01(value))
					: start - d * Mathf.Pow(2f, 10f * (value - 1f)) * Mathf.Sin((value - 1.075f) * 2f * Mathf.PI / 0.3f);
			case Ease.EaseOutElastic:
				return value <= 0f || value >= 1f ? Mathf.Lerp(start, end, Mathf.Clamp01(value))
					: start + d * (Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f);
			case Ease.EaseInOutElastic:
				return InOut(start, end, value, Ease.EaseInElastic, Ease.EaseOutElastic);
			default:
				return start + d * value;
			}
		}

		/// <summary>
		/// The first half runs the "in" curve to the midpoint, the second half the "out" curve from
		/// it.
		/// </summary>
		private static float InOut(float start, float end, float value, Ease easeIn, Ease easeOut)
		{
			float mid = (start + end) / 2f;
			// E.g. start 0, end 10, value 0.25, EaseInOutQuad: mid is 5, and EaseInQuad(0, 5, 0.5)
			// gives 1.25.
			return value < 0.5f ? Easing(start, mid, value * 2f, easeIn) : Easing(mid, end, value * 2f - 1f, easeOut);
		}

		private static float Bounce(float start, float d, float value)
		{
			if (value < 1f / 2.75f)
			{
				// First arc: at value 1/2.75, 7.5625 × (1/2.75)² is 1, the first touch of d.
				return start + d * (7.5625f * value * value);
			}
			if (value < 2f / 2.75f)
			{
				// Each later arc is centred by this subtraction, reaches d at its ends and dips to
				// 0.75, 0.9375 or 0.984375 of d at its centre.
				value -= 1.5f / 2.75f;
				return start + d * (7.5625f * value * value + 0.75f);
			}
			if (value < 2.5f / 2.75f)
			{
				value -= 2.25f / 2.75f;
				return start + d * (7.5625f * value * value + 0.9375f);
			}
			value -= 2.625f / 2.75f;
			return start + d * (7.5625f * value * value + 0.984375f);
		}
	}
}
