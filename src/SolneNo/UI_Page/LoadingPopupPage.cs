/*
 * Popup page whose fades animate only the dim background's alpha, driven by handlers attached to
 * the base class's onPopupUpdate event. FadeIn starts only from PageState.None and ends in Active.
 * FadeOut can interrupt a fade-in, and when it finishes it reports the last button click and
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SolneNo.UI_Page
{
	public class LoadingPopupPage : PopupPage {
		public LoadingPopupPage () {
		}

		public override void FadeIn(float duration)
		{
			if(this.popupPageState != PopupPage.PageState.None)
			{
				return;
			}

			_popupPageState = PageState.FadeIn;
			_fadeDuration = duration;
			_currFadeTime = 0.0f;

			if(dimBG != null)
			{
				var color = dimBG.color;
				color.a = 0.0f;
				dimBG.color = color;
			}

			this.onPopupUpdate += this.FadeInAniUpdate;
		}

		override protected void FadeInAniUpdate(PopupPage popup)
		{
			_currFadeTime += Time.deltaTime;

			// This is the fraction of the fade completed. With a duration of 0.5 and 0.1 s elapsed
			// it is 0.2, giving 20% of the original dim alpha. A zero duration gives infinity on
			// the first frame, so the fade finishes at once.
			var aniAlphaValue = _currFadeTime/_fadeDuration;

			if(dimBG != null)
			{
				var color = dimBG.color;
				color.a = Mathf.Clamp01(aniAlphaValue) * _originDimBGAlphaValue;
				dimBG.color = color;
			}

			if(aniAlphaValue >= 1.0f)
			{
				this.onPopupUpdate -= this.FadeInAniUpdate;
				_popupPageState = PageState.Active;
			}
		}

		public override void FadeOut(float duration)
		{
			if(popupPageState == PageState.Destroying)
				return;

			// The previous state lets an active fade-in handler be detached. It also keeps a
			// repeated FadeOut from adding a second handler or restarting the timer; only the
			// duration changes.
			var preState = _popupPageState;
			_popupPageState = PageState.FadeOut;
			_fadeDuration = duration;


			if(preState == PageState.FadeIn)
			{
				this.onPopupUpdate -= this.FadeInAniUpdate;
			}

			if(preState != PageState.FadeOut)
			{
				_currFadeTime = 0.0f;
				this.onPopupUpdate += this.FadeOutAniUpdate;
			}
		}

		override protected void FadeOutAniUpdate(PopupPage popup)
		{
			_currFadeTime += Time.deltaTime;

			var aniAlphaValue = _currFadeTime/_fadeDuration;

			if(dimBG != null)
			{
				var color = dimBG.color;
				// The alpha runs the reverse way: at a progress of 0.25 it is 75% of the original
				// dim alpha.
				color.a = Mathf.Clamp01(1.0f - aniAlphaValue) * _originDimBGAlphaValue;
				dimBG.color = color;
			}

			if(aniAlphaValue >= 1.0f)
			{
				if(popupFadeOutResultButton != null)
				{
					popupFadeOutResultButton(this, _lastBtnClick);
				}
				GameObject.Destroy(gameObject);
			}
		}
	}
}
