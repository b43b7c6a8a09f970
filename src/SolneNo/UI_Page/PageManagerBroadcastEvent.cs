/*
 * A static relay that lets other code observe page and popup activity. Each raise method forwards
 * its arguments to subscribers of the matching event, and PageManager calls the open and close
 * raisers. Because the events are static, subscribers stay referenced until they unsubscribe.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.UI_Page {
    public static class PageManagerBroadcastEvent
    {
        public delegate void OnOpenPage(Page page);
        public static event OnOpenPage eventOnOpenPage;
        /// <summary>
        /// Each raise method checks for subscribers first, because invoking a null event delegate
        /// throws NullReferenceException.
        /// </summary>
        public static void OpenPage(Page page)
        {
            if (eventOnOpenPage != null)
            {
                eventOnOpenPage(page);
            }
        }

        public delegate void OnClosePage(Page page);
        public static event OnClosePage eventOnClosePage;
        public static void ClosePage(Page page)
        {
            if (eventOnClosePage != null)
            {
                eventOnClosePage(page);
            }
        }

        public delegate void OnOpenPopupPage(PopupPage popup);
        public static event OnOpenPopupPage eventOnOpenPopupPage;
        public static void OpenPopupPage(PopupPage popup)
        {
            if (eventOnOpenPopupPage != null)
            {
                eventOnOpenPopupPage(popup);
            }
        }

        public delegate void OnClosePopupPage(PopupPage popup);
        public static event OnClosePopupPage eventOnClosePopupPage;
        public static void ClosePopupPage(PopupPage popup)
        {
            if (eventOnClosePopupPage != null)
            {
                eventOnClosePopupPage(popup);
            }
        }

        public delegate void OnPageButtonClick(Page page, Button button);
        public static event OnPageButtonClick eventOnPageButtonClick;
        /// <summary>
        /// Unlike the open and close events, PageManager does not raise the button-click events.
        /// </summary>
        public static void PageButtonClick(Page page, Button button)
        {
            if (eventOnPageButtonClick != null)
            {
                eventOnPageButtonClick(page, button);
            }
        }

        public delegate void OnPopupButtonClick(PopupPage popup, Button button);
        public static event OnPopupButtonClick eventOnPopupButtonClick;
        public static void PopupButtonClick(PopupPage popup, Button button)
        {
            if (eventOnPopupButtonClick != null)
            {
                eventOnPopupButtonClick(popup, button);
            }
        }
    }
}
