/*
 * Keeps the UI page stack on a Unity canvas: it finds or creates a root canvas, loads page and
 * popup prefabs from Resources, and runs each page switch through a PageTransitionData object.
 * OpenPage and ClosePage build a transition, subscribe a completion handler and start it. When
 * that transition finishes, the handler updates the current main and focus pages and destroys the
 * page recorded in _willDestroyPage. Pages join through PageRegister, which sorts them into main
 * and sub page lists. Popups are handled statically: they are parented to the root canvas, and
 * opening one may first destroy others according to its tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Config;

namespace SolneNo.UI_Page {
    public class PageManager : Singleton<PageManager>
    {
        public static string pageResourcesPath = "Prefabs/Pages/";
        public static string popupResourcesPath = "Prefabs/Popup/";

        /// <summary>
        /// Static list shared by all popup helpers; DestroyAllPopup and SmartDestroyPopup read it
        /// to decide what to destroy.
        /// </summary>
        public static List<PopupPage> popupList = new List<PopupPage> ();

        private Canvas _pageCanvas;
        /// <summary>
        /// Resolves the root canvas lazily on first access. The first canvas whose isRootCanvas is
        /// true wins; failing that, the first canvas found is used; a new canvas is created only
        /// when the scene has none. FindObjectsOfType returns only active objects, so a canvas on
        /// an inactive object is not considered.
        /// </summary>
        public Canvas pageCanvas
        {
            get {
                if (_pageCanvas == null) {
                    Canvas[] rootCanvasAry = Object.FindObjectsOfType<Canvas>();

                    if (rootCanvasAry != null && rootCanvasAry.Length > 0) {
                        for (int i = 0; i < rootCanvasAry.Length; i++) {
                            if (rootCanvasAry[i].isRootCanvas) {
                                SetRootCanvas (rootCanvasAry [i]);

                                break;
                            }
                        }

                        // Reached when every canvas found is nested under another. For example,
                        // with a single nested canvas, that canvas still becomes the page canvas.
                        if (_pageCanvas == null) {
                            SetRootCanvas (rootCanvasAry [0]);
                        }
                    } else {
                        GenerateRootCanvas ();
                    }
                }

                return _pageCanvas;
            }
        }
        /// <summary>
        /// Cached by SetRootCanvas. It is null until a canvas is resolved, and also when the chosen
        /// canvas has no CanvasScaler.
        /// </summary>
        private CanvasScaler _canvasScaler;
        public CanvasScaler canvasScaler
        {
            get {
                return _canvasScaler;
            }
        }

        /// <summary>
        /// Replaces the page canvas; passing null clears both the canvas and the scaler. The page
        /// parent transform moves to the new canvas only if SetPageParentTransform accepts it.
        /// </summary>
        public void SetRootCanvas (Canvas root)
        {
            _pageCanvas = root;

            if (_pageCanvas != null) {
                _canvasScaler = _pageCanvas.GetComponent<CanvasScaler> ();

                // _pageCanvas is already set at this point, so the pageCanvas getter used inside
                // SetPageParentTransform returns it without searching again.
                SetPageParentTransform (_pageCanvas.transform);
            } else {
                _canvasScaler = null;
            }
        }

        /// <summary>
        /// Performs the same search as the pageCanvas getter but can be called explicitly; once a
        /// canvas is cached it does nothing and returns that canvas.
        /// </summary>
        public Canvas FindRootCanvas()
        {
            if (_pageCanvas == null) {

                Canvas[] rootCanvasAry = Object.FindObjectsOfType<Canvas>();

                if (rootCanvasAry != null && rootCanvasAry.Length > 0) {
                    for (int i = 0; i < rootCanvasAry.Length; i++) {
                        if (rootCanvasAry[i].isRootCanvas) {
							SetRootCanvas (rootCanvasAry [i]);

                            break;
                        }
                    }

                    if (_pageCanvas == null) {
						SetRootCanvas (rootCanvasAry [0]);
                    }
                } else {
                    GenerateRootCanvas ();
                }
            }

            return _pageCanvas;
        }

        /// <summary>
        /// Returns the existing canvas if there is one. Otherwise it builds a GameObject with a
        /// Canvas, a CanvasScaler and a GraphicRaycaster, which lets UI elements on it receive
        /// clicks, and makes that the page canvas.
        /// </summary>
        public Canvas GenerateRootCanvas()
        {
            if (_pageCanvas != null) {
                return _pageCanvas;
            }

            GameObject rootObj = new GameObject ("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));

            Canvas newCanvas = rootObj.GetComponent<Canvas> ();

			SetRootCanvas (newCanvas);

            return newCanvas;
        }

        /// <summary>
        /// Set by OpenPage and ClosePage, and cleared to null when that same transition completes.
        /// </summary>
        private PageTransitionData _currTransition;
        /// <summary>
        /// Page destroyed when the current transition completes: OpenPage sets it to the replaced
        /// main page or child page, and ClosePage sets it to the closing page.
        /// </summary>
        private Page _willDestroyPage;
        
        /// <summary>
        /// Resolves the root canvas first so pages can be parented to it. A page enters pageList
        /// once, then goes by type into subPageList, where it is bound to the current main page, or
        /// into mainPageList. IsSubclassOf excludes the type itself, so an object whose type is
        /// exactly SubPage or MainPage is only added to pageList.
        /// </summary>
        public void PageRegister(Page page)
        {
            if (_pageCanvas == null) {
                this.FindRootCanvas ();
            }
            
            if (!this.pageList.Contains (page)) {
                this.pageList.Add (page);
            }

            System.Type pageType = page.GetType ();

            if (pageType.IsSubclassOf (typeof(SubPage))) {
                SubPage newSubPage = (SubPage)page;

                if (!this.subPageList.Contains (newSubPage)) {
                    this.subPageList.Add (newSubPage);
                }

                // Rebound on every registration, even for a sub page already in the list.
                newSubPage.mainPage = this.currMainPage;
            } else if (pageType.IsSubclassOf (typeof(MainPage))) {
                MainPage newMainPage = (MainPage)page;

                if (!this.mainPageList.Contains (newMainPage)) {
                    this.mainPageList.Add (newMainPage);
                }

                // The first main page registered becomes current; later ones become current only
                // when an open transition to them completes.
                if (this.currMainPage == null) {
                    this.currMainPage = newMainPage;
                }
            }
        }


        /// <summary>
        /// Undoes PageRegister. Removing the current main page hands that role to the last
        /// remaining entry of mainPageList; if none remain, currMainPage keeps its old value. A
        /// removed main page also destroys all of its sub pages.
        /// </summary>
        public void RemoveRegistedPage(Page page)
        {
            if (pageList.Contains (page)) {
                this.pageList.Remove (page);
            }

            System.Type pageType = page.GetType ();

            if (pageType.IsSubclassOf (typeof(SubPage))) {
                SubPage removedSubPage = (SubPage)page;

                if (this.subPageList.Contains (removedSubPage)) {
                    this.subPageList.Remove (removedSubPage);
                }
            } else if (pageType.IsSubclassOf (typeof(MainPage))) {
                MainPage removeMainPage = (MainPage)page;

                if (mainPageList.Contains (removeMainPage)) {
                    this.mainPageList.Remove (removeMainPage);
                }

                if (this.currMainPage == removeMainPage && this.mainPageList.Count > 0) {
                    this.currMainPage = this.mainPageList [this.mainPageList.Count - 1];
                }

                removeMainPage.DestroyAllSubPages ();
            }
        }

        public PageTransitionData currTransition
        {
            get {
                return _currTransition;
            }
        }


        /// <summary>
        /// Returns the Page component of the prefab asset itself, not an instance. The result is
        /// null when nothing loads at path, when the asset is not a GameObject, or when it has no
        /// Page component.
        /// </summary>
        public Page LoadPageAssetFromResource (string path) {
            GameObject pageObj = Resources.Load(path) as GameObject;

            if (pageObj == null) {
                return null;
            }

            return pageObj.GetComponent<Page> ();
        }

        /// <summary>
        /// Instantiates a copy of the loaded prefab and returns the copy's Page; the copy has no
        /// parent yet, and OpenPage parents it next.
        /// </summary>
        public Page LoadAndClonePage(string path) {
            Page page = LoadPageAssetFromResource (path);

            if (page != null) {
                GameObject pageObj = GameObject.Instantiate (page.gameObject);

                return pageObj.GetComponent<Page> ();
            }

            return null;
        }

        /// <summary>
        /// Opens from the focused page, which falls back to currMainPage when nothing has focus.
        /// </summary>
        public Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether) {
            return OpenPage (path, currFocusPage, transitionType);
        }

        /// <summary>
        /// Clones the page and picks one of three setups. With no fromPage, the page goes straight
        /// onto the canvas and nothing leaves. A main page also goes onto the canvas, the current
        /// main page is scheduled for destruction, and fromPage's last child (or fromPage itself)
        /// animates out. A sub page goes under parentTransform and becomes fromPage's child. The
        /// open event is broadcast only after the transition has started.
        /// </summary>
        public Page OpenPage (string path, Page fromPage, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool setAsNewChild = false)
		{
            Effect.EffectManager.Instance.clear ();

            Page page = Singleton<PageManager>.Instance.LoadAndClonePage (path);

            if (page != null) {
                // hasFromPage is true when fromPage is null, so the first branch handles opening
                // with no page to leave.
                bool hasFromPage = (fromPage == null);
                bool isMainPage = page.GetType().IsSubclassOf(typeof(MainPage));
                // Deepest page in fromPage's child chain, as returned by GetLastChildPage; it is
                // skipped when fromPage is null, which avoids calling it on null.
                Page fromChildPage = (hasFromPage) ? null : fromPage.GetLastChildPage ();

                if (hasFromPage) {
                    // Passing false keeps the prefab's local position, rotation and scale instead
                    // of preserving its world placement.
                    page.rectTransform.SetParent (this.pageCanvas.transform, false);
                    page.ResetToOrigin ();

                    _currTransition = new PageTransitionData (null, PageTransitionType.PageOut, page, PageTransitionType.PageIn, transitionType);
                } else if (isMainPage) {
                    page.rectTransform.SetParent (this.pageCanvas.transform, false);
                    page.ResetToOrigin ();

                    _willDestroyPage = this.currMainPage;

					// Example: fromPage A has child B, which has child C. If GetLastChildPage
					// returns C, then C animates out while the new main page animates in, and the
					// old main page is destroyed on completion.
					_currTransition = new PageTransitionData ((fromChildPage == null) ? fromPage : fromChildPage, PageTransitionType.PageOut, page, PageTransitionType.PageIn, transitionType);
                } else {
                    page.rectTransform.SetParent (this.parentTransform, false);
                    page.ResetToOrigin ();

                    if (fromChildPage != null) {
						// The direct child is replaced by the new page, so it is destroyed on
						// completion while fromPage stays.
						_willDestroyPage = fromPage.childPage;

                        fromPage.SetChildPage (page);
                        
                        _currTransition = new PageTransitionData (fromChildPage, PageTransitionType.PageOut, page, PageTransitionType.PageIn, transitionType);
                        // fromPage is neither leaving nor arriving here, but it still receives the
                        // start and end callbacks.
                        _currTransition.callPageTransitionStateList.Add (fromPage);
                    } else {
                        fromPage.SetChildPage (page);

                        // fromPage has no child, so it stays visible and plays ParentPageOut
                        // instead of leaving.
                        _currTransition = new PageTransitionData (fromPage, PageTransitionType.ParentPageOut, page, PageTransitionType.PageIn, transitionType);
                    }
                }

                // Subscribed before StartTransition because a transition with nothing to play
                // completes inside StartTransition.
                _currTransition.onComplete += new PageTransitionData.OnComplete (this.OnPageOpenComplete);



                this.currTransition.StartTransition();

                PageManagerBroadcastEvent.OpenPage (page);
            }

            return page;
        }

        /// <summary>
        /// Ignores completions of transitions that a newer one has already replaced.
        /// </summary>
        private void OnPageOpenComplete(PageTransitionData transitionData)
        {
            if (_currTransition == transitionData) {

                // A main page becomes current only now, so currMainPage still names the old main
                // page while the animation plays.
                if (transitionData.toPage.GetType().IsSubclassOf(typeof(MainPage))) {
                    this.currMainPage = (MainPage)transitionData.toPage;
                }

                _currFocusPage = transitionData.toPage;

                // Object.Destroy is deferred by Unity until the end of the current frame, after
                // these callbacks have run.
                if (_willDestroyPage != null) {
                    Object.Destroy(_willDestroyPage.gameObject);
                }

                _currTransition = null;
            }
        }

        /// <summary>
        /// Null is ignored. The close event is broadcast before any animation runs, the page is
        /// scheduled for destruction, and it plays PageOut while its parentPage plays ParentPageIn.
        /// </summary>
        public void ClosePage(Page page, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
        {
            if (page == null) {
                return;
            }

            PageManagerBroadcastEvent.ClosePage (page);

            _willDestroyPage = page;

            _currTransition = new PageTransitionData (page, PageTransitionType.PageOut, page.parentPage, PageTransitionType.ParentPageIn, transitionType);
            _currTransition.onComplete += new PageTransitionData.OnComplete (this.OnPageCloseComplete);

            this.currTransition.StartTransition();
        }

        private void OnPageCloseComplete(PageTransitionData transitionData)
        {
            if (_currTransition == transitionData) {
                // Focus moves to the parent only if the closing page had it; closing an unfocused
                // page leaves focus alone.
                if (currFocusPage == transitionData.fromPage) {
                    _currFocusPage = transitionData.toPage;
                }

                if (_willDestroyPage != null) {
                    Object.Destroy(_willDestroyPage.gameObject);
                }

                _currTransition = null;
            }
        }

        /// <summary>
        /// Resolved once and then cached: the current main page's subPageParent when a main page
        /// exists, otherwise the canvas transform. Later changes to currMainPage do not update it;
        /// only SetPageParentTransform does.
        /// </summary>
        public Transform parentTransform
        {
            get {
                if (_parentTransform == null) {
                    if (currMainPage != null) {
                        _parentTransform = currMainPage.subPageParent;
                    } else {
                        _parentTransform = this.pageCanvas.transform;
                    }
                }

                return _parentTransform;
            }
        }

        /// <summary>
        /// Reads the cached field directly without resolving it, so it is null until
        /// parentTransform or SetPageParentTransform has set it.
        /// </summary>
        public RectTransform parentRectTransform
        {
            get {
                return (RectTransform)_parentTransform;
            }
        }

        /// <summary>
        /// Accepts target only when its topmost ancestor is the page canvas transform. For a canvas
        /// nested under another object, even its own transform is rejected. A rejected target
        /// leaves the parent unchanged.
        /// </summary>
        public void SetPageParentTransform(Transform target) {
            if (this.pageCanvas != null) {
                if (target.root == this.pageCanvas.transform) {
                    _parentTransform = (RectTransform)target;
                }
            }
        }

        /// <summary>
        /// Set by PageRegister for the first main page, by OnPageOpenComplete when a main page
        /// finishes opening, and by RemoveRegistedPage when the current one is removed.
        /// </summary>
        public MainPage currMainPage;

        private Transform _parentTransform;

        private Page _currFocusPage;
        /// <summary>
        /// Falls back to currMainPage whenever no page has focus, and stores that fallback. Open
        /// and close completion set it.
        /// </summary>
        public Page currFocusPage
        {
            get {
                if (_currFocusPage == null) {
                    _currFocusPage = currMainPage;
                }

                return _currFocusPage;
            }
        }

        /// <summary>
        /// Created on first access, so callers never get null; the two lists below follow the same
        /// pattern.
        /// </summary>
        private List<Page> _pageList;
        public List<Page> pageList
        {
            get
            {
                if (_pageList == null)
                {
                    _pageList = new List<Page>();
                }
                return _pageList;
            }
        }

        private List<MainPage> _mainPageList;
        public List<MainPage> mainPageList
        {
            get {
                if (_mainPageList == null) {
                    _mainPageList = new List<MainPage> ();
                }
                return _mainPageList;
            }
        }

        private List<SubPage> _subPageList;
        public List<SubPage> subPageList
        {
            get {
                if (_subPageList == null) {
                    _subPageList = new List<SubPage> ();
                }
                return _subPageList;
            }
        }

        /// <summary>
        /// Iterates over a copy so the loop is unaffected if popupList changes while popups are
        /// being destroyed. Object.Destroy takes effect at frame end, so the popups remain present
        /// for the rest of this frame.
        /// </summary>
        public static void DestroyAllPopup() {
            List<PopupPage> popupPageList = new List<PopupPage> ();

            for (int i = 0; i < popupList.Count; i++) {
                popupPageList.Add (popupList [i]);
            }

            for (int i = 0; i < popupPageList.Count; i++) {
                Object.Destroy (popupPageList [i].gameObject);
            }
        }

        /// <summary>
        /// Called with the tag of the popup about to open. Opening a Normal or DoesNotGetDestroy
        /// popup destroys every open popup tagged Normal or Overlay, while open DoesNotGetDestroy
        /// popups survive. Opening with any other tag, such as Overlay, destroys nothing. Example:
        /// with a Normal and an Overlay popup open, opening a Normal popup destroys both, while
        /// opening an Overlay popup keeps both.
        /// </summary>
        public static void SmartDestroyPopup(PopupPage.PopupTag tag) {

            switch (tag) {
                case PopupPage.PopupTag.Normal:
                case PopupPage.PopupTag.DoesNotGetDestroy:
                    List<PopupPage> deletePopupList = new List<PopupPage> ();

                    for (int i = 0; i < popupList.Count; i++)
                    {
                        switch (popupList [i].popupTag) {
                            case PopupPage.PopupTag.Normal:
                            case PopupPage.PopupTag.Overlay:
                                deletePopupList.Add (popupList [i]);
                                break;
                        }
                    }

                    for (int i = 0; i < deletePopupList.Count; i++) {
                        Object.Destroy (deletePopupList [i].gameObject);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null if the prefab is missing or has no PopupPage. The open event receives the
        /// prefab's component and fires before any instance exists.
        /// </summary>
        public static PopupPage OpenPopup(string path, float fadeDuration = 0.3f, PopupPage.PopupTag popupTag = PopupPage.PopupTag.Normal) {
            GameObject popupPageObj = Resources.Load (path) as GameObject;

            if (popupPageObj == null) {
                return null;
            }

            PopupPage popupPage = popupPageObj.GetComponent<PopupPage> ();

            if (popupPage == null) {
                return null;
            }
            

            PageManagerBroadcastEvent.OpenPopupPage (popupPage);

            return OpenPopup (popupPage, fadeDuration, popupTag);
        }

        public static PopupPage OpenPopup(PopupPage popupPrefab, float fadeDuration = 0.3f, PopupPage.PopupTag popupTag = PopupPage.PopupTag.Normal)
        {
            // Runs before instantiation, so the new popup itself is never among those destroyed.
            SmartDestroyPopup (popupTag);

            GameObject popupPageObj = GameObject.Instantiate (popupPrefab.gameObject);
            // Reading pageCanvas resolves or creates the canvas if none is cached yet.
            popupPageObj.transform.SetParent (Singleton<PageManager>.Instance.pageCanvas.transform, false);
            // Moves the popup to the end of the canvas's children, so it renders above the pages
            // and any earlier popups.
            popupPageObj.transform.SetAsLastSibling ();
            PopupPage popupPage = popupPageObj.GetComponent<PopupPage> ();
            // The tag is set on the instance, overriding the prefab's, so later SmartDestroyPopup
            // calls judge this popup by the tag it was opened with.
            popupPage.popupTag = popupTag;
            popupPage.ResetToOrigin ();
            popupPage.FadeIn (fadeDuration);

            return popupPage;
        }

        /// <summary>
        /// Broadcasts the close and starts the fade-out; the popup is not destroyed here.
        /// </summary>
        public static void ClosePopup(PopupPage popupPage, float fadeDuration = 0.3f)
        {
            PageManagerBroadcastEvent.ClosePopupPage (popupPage);

            popupPage.FadeOut (fadeDuration);
        }

		public static float defaultPopupLocalScale = 1f;

		public static LoadingPopupPage loadingPopup = null;

		/// <summary>
		/// Returns the cached loading popup and opens one only when none is cached.
		/// UnityEngine.Object overloads ==, so a destroyed popup also compares equal to null and a
		/// new one is opened. The Overlay tag means opening it clears no other popups, but a later
		/// Normal popup will destroy it. The as-cast yields null if the configured popup is not a
		/// LoadingPopupPage.
		/// </summary>
		public static LoadingPopupPage OpenLoadingPopup(float fadeDuration = 0.3f) {
			if (loadingPopup == null) {
				loadingPopup = PageManager.OpenPopup ((PopupPage)DorretraConfigManager.Instance.config.popupAPILoading, fadeDuration, PopupPage.PopupTag.Overlay) as LoadingPopupPage;
			}

			return loadingPopup;
		}
    }
}
