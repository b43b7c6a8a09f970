namespace SolneNo.Audio
{
	/// <summary>
	/// What a clip is played as: a sound placed in the world (3D), an interface effect (2D), or
	/// background music (2D, apart from the listener volume).
	/// </summary>
	public enum AudioType
	{
		Sound = 0,
		SFX,
		BGM
	}
}
