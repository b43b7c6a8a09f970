/*
 * Runs one transition between a leaving page and an arriving page, either of which may be null.
 * The constructor marks a side complete immediately when it has no page or no transitionAnimation.
 * StartTransition subscribes to animation completion, plays the animations together or in
 * sequence, and calls OnTransitionStart on each page in callPageTransitionStateList. Each
 * completion sets its flag and NextStep advances, until TransitionComplete calls OnTransitionEnd,
 * unsubscribes and raises onComplete. Pages added to the list before StartTransition receive both
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.UI_Page
{
	[System.Serializable]
	public class PageTransitionData
	{
		public delegate void OnComplete(PageTransitionData transitionData);

		public event OnComplete onComplete;

		public PageTransitionData(Page fromPage, PageTransitionType fromAniType, Page toPage, PageTransitionType toAniType, PageTransitionAniType transitionType)
		{
			_transitionType = transitionType;

			//From Page

			_fromPage = fromPage;
			_fromAniType = fromAniType;

			// A side with no animation counts as finished, so it never blocks completion.
			if (fromPage != null && fromPage.transitionAnimation != null)
			{
				_isFromPageComplete = false;
			}
			else
			{
				_isFromPageComplete = true;
			}

			//To Page

			_toPage = toPage;
			_toAniType = toAniType;

			if (toPage != null && toPage.transitionAnimation != null)
			{
				_isToPageComplete = false;
			}
			else
			{
				_isToPageComplete = true;
			}

			callPageTransitionStateList = new List<Page>();

			if (fromPage != null)
			{
				callPageTransitionStateList.Add(fromPage);
			}

			if (toPage != null)
			{
				callPageTransitionStateList.Add(toPage);
			}
		}

		private PageTransitionAniType _transitionType;

		public PageTransitionAniType transitionType
		{
			get
			{
				return _transitionType;
			}
		}


		//From Page Data
		private Page _fromPage;
		public Page fromPage
		{
			get
			{
				return _fromPage;
			}
		}

		private PageTransitionType _fromAniType;
		public PageTransitionType fromAniType
		{
			get
			{
				return _fromAniType;
			}
		}

		public PageTransitionAnimation fromPageAni
		{
			get
			{
				if (fromPage != null)
				{
					return fromPage.transitionAnimation;
				}

				return null;
			}
		}

		private bool _isFromPageComplete;

		public bool isFromPageComplete
		{
			get
			{
				return _isFromPageComplete;
			}
		}

		//TO Page Data
		private Page _toPage;
		public Page toPage
		{
			get
			{
				return _toPage;
			}
		}

		private PageTransitionType _toAniType;
		public PageTransitionType toAniType
		{
			get
			{
				return _toAniType;
			}
		}

		public PageTransitionAnimation toPageAni
		{
			get
			{
				if (toPage != null)
				{
					return toPage.transitionAnimation;
				}

				return null;
			}
		}

		private bool _isToPageComplete;
		public bool isToPageComplete
		{
			get
			{
				return _isToPageComplete;
			}
		}


		public void StartTransition()
		{
			AddListener();

			// Taken before the switch, so the OneAfterOne branch's change to _isFromPageComplete
			// does not affect it.
			bool nothingToPlay = isFromPageComplete && isToPageComplete;

			switch (transitionType)
			{
				case PageTransitionAniType.PlayTogether:
					if (!isFromPageComplete && fromPageAni != null)
					{
						fromPageAni.Play(fromAniType, true);
					}
					if (!isToPageComplete && toPageAni != null)
					{
						toPageAni.Play(toAniType, true);
					}
					break;

				case PageTransitionAniType.OneAfterOne:
					if (!isFromPageComplete && fromPageAni != null)
					{
						fromPageAni.Play(fromAniType, true);
					}
					else if (!isToPageComplete && toPageAni != null)
					{
						// Reached when the from side is already finished or its animation is now
						// null; setting the flag lets NextStep complete once the to animation
						// ends.
						_isFromPageComplete = true;

						toPageAni.Play(toAniType, true);
					}
					else
					{
						// With nothing to play, completion is raised right after the start callbacks.
						break;
					}

					break;

				// No animation plays even if the pages have one; completion follows at once below,
				// and the listeners added above are removed there.
				case PageTransitionAniType.NoTransitionAni:


					break;
			}

			for (int i = 0; i < callPageTransitionStateList.Count; i++)
			{
				callPageTransitionStateList[i].OnTransitionStart(this);
			}

			// When no animations are played, completion is raised at once, right after the start
			// callbacks.
			if (transitionType == PageTransitionAniType.NoTransitionAni || nothingToPlay)
			{
				TransitionComplete();
			}
		}

		/// <summary>
		/// PlayTogether takes the longer of the two animations, OneAfterOne their sum, and
		/// NoTransitionAni 0. Example: a 0.4s from animation and a 0.6s to animation give 0.6
		/// together and 1.0 in sequence. Completion flags are ignored, so an animation that has
		/// already finished still counts.
		/// </summary>
		public float GetTotalDuration()
		{
			float duration = 0;

			switch (transitionType)
			{
				case PageTransitionAniType.PlayTogether:
					if (fromPageAni != null)
					{
						duration = fromPageAni.GetAnimationTotalDuration();
					}

					if (toPageAni != null)
					{
						float toPageDuration = toPageAni.GetAnimationTotalDuration();

						if (toPageDuration > duration)
						{
							duration = toPageDuration;
						}
					}

					break;

				case PageTransitionAniType.OneAfterOne:
					if (fromPageAni != null)
					{
						duration = fromPageAni.GetAnimationTotalDuration();
					}

					if (toPageAni != null)
					{
						duration += toPageAni.GetAnimationTotalDuration();
					}

					break;
			}

			return duration;
		}

		public List<Page> callPageTransitionStateList;


		/// <summary>
		/// Paired with RemoveListener, which TransitionComplete calls, so each animation stops
		/// reporting to this transition once it ends.
		/// </summary>
		private void AddListener()
		{
			if (fromPageAni != null)
			{
				fromPageAni.onAniComplete += OnFromPageTranAniComplete;
			}

			if (toPageAni != null)
			{
				toPageAni.onAniComplete += OnToPageTranAniComplete;
			}
		}

		private void RemoveListener()
		{
			if (fromPageAni != null)
			{
				fromPageAni.onAniComplete -= OnFromPageTranAniComplete;
			}

			if (toPageAni != null)
			{
				toPageAni.onAniComplete -= OnToPageTranAniComplete;
			}
		}

		private void OnFromPageTranAniComplete(PageTransitionAnimation tranAni)
		{
			_isFromPageComplete = true;
			NextStep();
		}

		private void OnToPageTranAniComplete(PageTransitionAnimation tranAni)
		{
			_isToPageComplete = true;
			NextStep();
		}

		/// <summary>
		/// In OneAfterOne, the from animation's completion starts the to animation, and the to
		/// animation's completion ends the transition. In PlayTogether, whichever animation
		/// finishes last ends it. NoTransitionAni needs no case because StartTransition completes
		/// it directly.
		/// </summary>
		private void NextStep()
		{
			switch (transitionType)
			{
				case PageTransitionAniType.PlayTogether:
					if (isFromPageComplete && isToPageComplete)
					{
						TransitionComplete();
					}
					break;

				case PageTransitionAniType.OneAfterOne:
					if (isFromPageComplete && !isToPageComplete)
					{
						toPageAni.Play(toAniType, true);
					}
					else if (isFromPageComplete && isToPageComplete)
					{
						TransitionComplete();
					}

					break;
			}
		}

		/// <summary>
		/// Pages receive OnTransitionEnd before onComplete fires, so PageManager destroys the
		/// replaced page only after the pages have run their own end handling.
		/// </summary>
		private void TransitionComplete()
		{
			for (int i = 0; i < callPageTransitionStateList.Count; i++)
			{
				callPageTransitionStateList[i].OnTransitionEnd(this);
			}

			RemoveListener();

			if (onComplete != null)
			{
				onComplete(this);
			}
		}
	}
}
