/*
 * A UI Graphic that draws one slice of a Spine skeleton, from startSlot to endSlot, into its
 * CanvasRenderer. Callers create it with NewPartsRendererGameObject and call RenderParts whenever
 * the skeleton should be redrawn. RenderParts builds a fresh mesh through spineMeshGenerator, then
 * refreshes the material, which takes its texture from the texture field.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Spine.Unity {
	[ExecuteInEditMode, RequireComponent(typeof(CanvasRenderer), typeof(RectTransform)), DisallowMultipleComponent]
	public class UISkeletonPartsRenderer : MaskableGraphic {
		/// <summary>start the skeleton render instructions at a particular slot index.</summary>
		public int startSlot = 0;
		/// <summary>Do not render after a particular slot index.</summary>
		public int endSlot;

		///<summary>Texture to display for this graphic.</summary>
		public Texture texture = null;

		public Spine.Unity.MeshGeneration.ArraysSimpleMeshGeneratorEx spineMeshGenerator = new Spine.Unity.MeshGeneration.ArraysSimpleMeshGeneratorEx();

		/// <summary>
		/// Graphic reads this when it updates its material, so a new texture shows after the next
		/// UpdateMaterial.
		/// </summary>
		public override Texture mainTexture {
			get {
				return texture;
			}
		}

		protected override void Awake () {
			base.Awake();
		}


		public void RenderParts (Skeleton skeleton) {
			// Sets the color on the skeleton that was passed in, so this graphic's color reaches
			// the mesh built from it.
			skeleton.SetColor(this.color);
			if (canvas != null) {
				// Without a canvas the generator keeps whatever Scale it had before.
				spineMeshGenerator.Scale = canvas.referencePixelsPerUnit;
			}

			canvasRenderer.SetMesh(spineMeshGenerator.GenerateMesh(skeleton, this.startSlot, this.endSlot));
			UpdateMaterial();
		}

		/// <summary>
		/// SetParent with false keeps the local position, rotation and scale. RequireComponent
		/// makes AddComponent also add a CanvasRenderer and RectTransform.
		/// </summary>
		public static UISkeletonPartsRenderer NewPartsRendererGameObject (Transform parent, string name) {
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			var r = go.AddComponent<UISkeletonPartsRenderer>();
			return r;
		}
	}
}
