namespace SolneNo.Audio
{
	/// <summary>
	/// Direction of a volume fade: up from silence, or down to silence.
	/// </summary>
	public enum FadeType
	{
		FadeIn = 0,
		FadeOut
	}
}
