using UnityEngine;

namespace SolneNo.Effect
{
	/// <summary>
	/// Keeps the short-lived screen effects, which live as children of its object; clear removes
	/// every one of them (the PageManager does so before each page opens).
	/// </summary>
	public class EffectManager : Singleton<EffectManager>
	{
		public void clear()
		{
			foreach (Transform effect in transform)
			{
				Destroy(effect.gameObject);
			}
		}
	}
}
