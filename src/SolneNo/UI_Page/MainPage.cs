using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.UI_Page
{
	/// <summary>
	/// A scene's root page. Sub pages opened while it is the current main page are placed under
	/// subPageParent and listed in subPageList until they are destroyed.
	/// </summary>
	public class MainPage : Page
	{
		public RectTransform subPageParent;

		private List<SubPage> _subPageList = new List<SubPage>();
		public List<SubPage> subPageList { get { return _subPageList; } }

		protected override void Awake()
		{
			if (subPageParent == null)
			{
				subPageParent = rectTransform;
			}

			base.Awake();
		}

		protected override void Start()
		{
			base.Start();

			// Sub pages go under this page's sub page parent when it lies on the page canvas.
			Singleton<PageManager>.Instance.SetPageParentTransform(subPageParent);
		}

		public virtual void OnSubPageDestroy(SubPage subPage)
		{
			_subPageList.Remove(subPage);
		}

		public void DestroyAllSubPages()
		{
			// The links are cut first: a main page going away is not told about each sub page.
			SubPage[] subPages = _subPageList.ToArray();
			_subPageList.Clear();
			foreach (SubPage subPage in subPages)
			{
				if (subPage != null)
				{
					subPage.mainPage = null;
					Destroy(subPage.gameObject);
				}
			}
		}
	}
}
