/*
 * Controls a UI character made of three Spine graphics on the child objects NpcBody, NpcHair and
 * NpcHead. Awake and the lazy properties find these children by name and cache them. The color
 * setter tints all three parts. Each UpdateCharacter overload swaps the body and head skeleton
 * data, either from assets it is given or from assets loaded by id, and re-attaches the hair and
 * head followers to the head bone. SetAnimation only changes the body's starting animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UICharacter : MonoBehaviour {
	private SkeletonGraphic _skeletonGraphicBody;
	private SkeletonGraphicSeparator _skeletonGraphicHeadSeperator;
	private SkeletonPartsGraphic _skeletonPartsGraphicHead;

	public Color color {
		set {
			skeletonGraphicBody.color = value;
			skeletonGraphicHeadSeperator.color = value;
			skeletonPartsGraphicHead.color = value;
		}
	}

	/// <summary>
	/// The lookup is lazy, so these properties also work before Awake has run, for example on an
	/// object that is inactive. Renaming a child object makes the lookup fail.
	/// </summary>
	public SkeletonGraphic skeletonGraphicBody {
		get {
			if (_skeletonGraphicBody == null) {
				_skeletonGraphicBody = transform.Find("NpcBody").GetComponent<SkeletonGraphic>();
			}
			return _skeletonGraphicBody;
		}
	}

	public SkeletonGraphicSeparator skeletonGraphicHeadSeperator {
		get {
			if (_skeletonGraphicHeadSeperator == null) {
				_skeletonGraphicHeadSeperator = transform.Find("NpcHair").GetComponent<SkeletonGraphicSeparator>();
			}
			return _skeletonGraphicHeadSeperator;
		}
	}

	public SkeletonPartsGraphic skeletonPartsGraphicHead {
		get {
			if (_skeletonPartsGraphicHead == null) {
				_skeletonPartsGraphicHead = transform.Find("NpcHead").GetComponent<SkeletonPartsGraphic>();
			}
			return _skeletonPartsGraphicHead;
		}
	}

	string bodyPath = "Spine/Body/";
	string headPath = "Spine/Head/";

	void Awake() {
		if (_skeletonGraphicBody == null) {
			_skeletonGraphicBody = transform.Find("NpcBody").GetComponent<SkeletonGraphic>();
		}
		if (_skeletonGraphicHeadSeperator == null) {
			_skeletonGraphicHeadSeperator = transform.Find("NpcHair").GetComponent<SkeletonGraphicSeparator>();
		}
		if (_skeletonPartsGraphicHead == null) {
			_skeletonPartsGraphicHead = transform.Find("NpcHead").GetComponent<SkeletonPartsGraphic>();
		}
	}

	void Start () {
	}
	
	public void UpdateCharacter(SkeletonDataAsset head, SkeletonDataAsset body) {
		skeletonGraphicBody.skeletonDataAsset = body;
		skeletonGraphicBody.Initialize(true);

		// Both followers are pointed at the "head" bone and reset. This happens after the new head
		// asset is set and before the separator is initialized again, and both overloads keep this
		// order.
		skeletonGraphicHeadSeperator.skeletonDataAsset = head;
		UIBoneFollower boneFollowerHair = skeletonGraphicHeadSeperator.GetComponent<UIBoneFollower>();
		UIBoneFollower boneFollowerHead = skeletonGraphicHeadSeperator.skeletonPartsGraphic.GetComponent<UIBoneFollower>();
		boneFollowerHair.boneName = "head";
		boneFollowerHead.boneName = "head";
		boneFollowerHair.Reset();
		boneFollowerHead.Reset();
		skeletonGraphicHeadSeperator.Initialize(true);		
	}

	public void UpdateCharacter(int headId, int bodyId) {
		// Ids are padded to three digits, so bodyId 7 loads "body007_SkeletonData", while an id of
		// 1234 stays four digits. The as cast gives null if the loaded asset is not a
		// SkeletonDataAsset.
		skeletonGraphicBody.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata",
                "body" + bodyId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
		skeletonGraphicBody.Initialize(true);

        skeletonGraphicHeadSeperator.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata",
                "head" + headId.ToString("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
		UIBoneFollower boneFollowerHair = skeletonGraphicHeadSeperator.GetComponent<UIBoneFollower>();
		UIBoneFollower boneFollowerHead = skeletonGraphicHeadSeperator.skeletonPartsGraphic.GetComponent<UIBoneFollower>();
		boneFollowerHair.boneName = "head";
		boneFollowerHead.boneName = "head";
		boneFollowerHair.Reset();
		boneFollowerHead.Reset();
		skeletonGraphicHeadSeperator.Initialize(true);	
	}

	public void SetAnimation(string animationName, bool loop = false) {
		// Only the body's starting loop and animation are set, and the head graphics are not
		// changed.
		skeletonGraphicBody.startingLoop = loop;
		skeletonGraphicBody.startingAnimation = animationName;
	}
}
