namespace SolneNo.UI_Page
{
	/// <summary>
	/// The part a page plays in a transition: the opened page comes in, the closed page goes out,
	/// and the page under it goes out or comes back.
	/// </summary>
	public enum PageTransitionType
	{
		PageIn = 0,
		PageOut,
		ParentPageIn,
		ParentPageOut
	}

	/// <summary>
	/// How the two pages of a transition animate: both at once, the outgoing one first, or not at
	/// all (the transition completes at once).
	/// </summary>
	public enum PageTransitionAniType
	{
		PlayTogether = 0,
		OneAfterOne,
		NoTransitionAni
	}
}
