using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.UI_Page
{
	/// <summary>
	/// Base of every page. A page registers with the PageManager when it wakes, sends the clicks of
	/// its own buttons to PageBtnClick, opens child pages over itself and closes through a page
	/// transition. A page closed (or left behind by a new main page) is destroyed when its
	/// transition ends.
	/// </summary>
	public class Page : MonoBehaviour
	{
		public enum PageState { Active = 0, InTransition, Destroying }

		protected PageState _pageState = PageState.Active;
		public PageState pageState { get { return _pageState; } }

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public CanvasGroup canvasGroup
		{
			get
			{
				CanvasGroup group = GetComponent<CanvasGroup>();
				return group != null ? group : gameObject.AddComponent<CanvasGroup>();
			}
		}

		protected PageTransitionAnimation _transitionAnimation;
		/// <summary>
		/// A page without an animation of its own gets a plain one (no delay, no duration), so its
		/// transitions still finish, one frame after they start.
		/// </summary>
		public PageTransitionAnimation transitionAnimation { get { return _transitionAnimation; } }

		private Page _parentPage;
		public Page parentPage { get { return _parentPage; } }

		private Page _childPage;
		public Page childPage { get { return _childPage; } }

		protected virtual void Awake()
		{
			_transitionAnimation = GetComponent<PageTransitionAnimation>();
			if (_transitionAnimation == null)
			{
				_transitionAnimation = gameObject.AddComponent<PageTransitionAnimation>();
			}

			Singleton<PageManager>.Instance.PageRegister(this);

			SubPage subPage = this as SubPage;
			if (subPage != null && subPage.mainPage != null && !subPage.mainPage.subPageList.Contains(subPage))
			{
				subPage.mainPage.subPageList.Add(subPage);
			}

			WireButtons();
		}

		/// <summary>
		/// A page shows its content once its opener has set it up (MissionPage's currMission is set
		/// after OpenPage returns); pages that must wait (InAppPaymentPage) skip base.Start.
		/// </summary>
		protected virtual void Start()
		{
			UpdatePageContent();
		}

		protected virtual void Update()
		{
		}

		/// <summary>
		/// A destroyed page takes its child pages with it and leaves its parent without a child.
		/// </summary>
		protected virtual void OnDestroy()
		{
			_pageState = PageState.Destroying;

			Singleton<PageManager>.Instance.RemoveRegistedPage(this);

			if (_parentPage != null && _parentPage._childPage == this)
			{
				_parentPage._childPage = null;
			}
			if (_childPage != null && _childPage._parentPage == this)
			{
				Destroy(_childPage.gameObject);
			}
		}

		/// <summary>
		/// Every button of this page (not those of a page or popup inside it) calls PageBtnClick
		/// with itself, as the buttons wired in the editor do.
		/// </summary>
		private void WireButtons()
		{
			foreach (Button button in GetComponentsInChildren<Button>(true))
			{
				Component owner = null;
				for (Transform t = button.transform; t != null && owner == null; t = t.parent)
				{
					owner = (Component)t.GetComponent<Page>() ?? t.GetComponent<PopupPage>();
				}
				if (owner == this)
				{
					Button b = button;
					b.onClick.AddListener(() => PageBtnClick(b));
				}
			}
		}

		public virtual void ResetToOrigin()
		{
			rectTransform.anchoredPosition3D = Vector3.zero;
			rectTransform.localRotation = Quaternion.identity;
			rectTransform.localScale = Vector3.one;
		}

		public virtual void UpdatePageContent()
		{
		}

		/// <summary>
		/// Subclasses call this first and then act on the button's name; clicks are reported to
		/// PageManagerBroadcastEvent listeners (the button sounds).
		/// </summary>
		public virtual void PageBtnClick(Button button)
		{
			PageManagerBroadcastEvent.PageButtonClick(this, button);
		}

		/// <summary>
		/// Opens the page at the Resources path over this one; an open child of this page is
		/// replaced by the new page.
		/// </summary>
		public virtual Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool autoCloseCurrPage = false)
		{
			return Singleton<PageManager>.Instance.OpenPage(path, this, transitionType, autoCloseCurrPage);
		}

		/// <summary>
		/// The page animates out while its parent comes back, and is destroyed when that ends;
		/// closing a page already on its way out does nothing.
		/// </summary>
		public virtual void ClosePage(PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
		{
			if (_pageState == PageState.Destroying)
			{
				return;
			}

			_pageState = PageState.Destroying;
			Singleton<PageManager>.Instance.ClosePage(this, transitionType);
		}

		public void SetChildPage(Page page)
		{
			_childPage = page;
			if (page != null)
			{
				page._parentPage = this;
			}
		}

		/// <summary>
		/// The deepest open page above this one, or null when none is open.
		/// </summary>
		public Page GetLastChildPage()
		{
			Page page = _childPage;
			while (page != null && page._childPage != null)
			{
				page = page._childPage;
			}
			return page;
		}

		public virtual void OnTransitionStart(PageTransitionData transitionData)
		{
			if (_pageState != PageState.Destroying)
			{
				_pageState = PageState.InTransition;
			}
		}

		public virtual void OnTransitionEnd(PageTransitionData transitionData)
		{
			if (_pageState == PageState.Destroying)
			{
				Destroy(gameObject);
			}
			else
			{
				_pageState = PageState.Active;
			}
		}
	}
}
