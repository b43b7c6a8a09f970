/*
 * A decoration type whose Awake, Update and OnClick only call the base versions.
 */
using UnityEngine;
using IsoTools;

public class CollectableDecoration : Decoration
{
	protected override void Awake () 
    {
    	base.Awake();
	}
	
	protected override void Update () 
    {
		base.Update ();
	}

    public override void OnClick()
    {
    	base.OnClick();
    }
}
