// Stand-in for the Unity engine members the Spine and DOTween stand-ins and the game's Spine graphic need: Mesh, CanvasRenderer.SetMesh, Graphic.mainTexture, UpdateMaterial, UIBehaviour.Awake.
namespace UnityEngine
{
    /// <summary>Geometry to draw; nothing is drawn here.</summary>
    public partial class Mesh : Object { }
    public partial class CanvasRenderer
    {
        public void SetMesh(Mesh m) { }
    }
}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour
    {
        protected virtual void Awake() { }
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic
    {
        public virtual Texture mainTexture { get { return null; } }
        protected virtual void UpdateMaterial() { }
    }
}
