/// <summary>
/// Places a wall segment on the grid along with its wallpaper and keeps their draw order, layer and
/// highlight state in step. Init shows the corner piece only on the x = 0 or y = 0 edge and removes
/// the segment's own box collider before spawning the wallpaper.
/// </summary>
public class Wall : IsoGameObject {
    public UnityEngine.GameObject wallCorner;
    public Wallpaper wallpaper;
    public int index;
    protected override void Awake() {
        base.Awake();
    }
    public void Init(int _index, int _x, int _y, WallDecorationDirection dir, int _wallpaperId = 1) {
        base.Init(_x, _y);
        this.index = _index;
        if (this.wallCorner != null) {
            this.wallCorner.SetActive(_x == 0 || _y == 0);
        }
        UnityEngine.Object.Destroy(base.GetComponent<IsoTools.Physics.IsoBoxCollider>());
        this.SetAndChangeWallpaper(_wallpaperId, dir);
        this.mainIsoObj.positionZ = -0.05f;
    }
    protected override void SetSortingOrder(int newX, int newY) {
        foreach (IsoTools.IsoObject isoObj in this.isoObjList) {
            foreach (CoordinateNode coordinateNode in this.dictCoordinates[isoObj]) {
                // Walls on the last column or row are shifted one cell outward, so they sort as if
                // they stood past the edge.
                int cellX = newX + coordinateNode.x + ((newX == this.mapController.maxX - 1) ? 1 : 0);
                int cellY = newY + coordinateNode.y + ((newY == this.mapController.maxY - 1) ? 1 : 0);
                // With maxSize 100, base (2, 3) and coordinate (0, 1), the sum is 6 and the order
                // is 400 − 24 − 3 = 373. The −3 puts a wall below a unit on the same cell sum,
                // which Unit gives 376.
                int isoBoxColliderSortingOrder = this.mapController.maxSize * 4 - (cellX + cellY) * 4 - 3;
                coordinateNode.SetSpriteSortingOrder(isoBoxColliderSortingOrder);
                coordinateNode.SetSortingLayer(SortingLayerName.Wall);
            }
        }
    }
    public void SetAndChangeWallpaper(int _id, WallDecorationDirection dir) {
        // Repeating the current id does nothing, so the wallpaper is not rebuilt.
        if (this.id != _id) {
            this.id = _id;
            if (this.wallpaper != null) {
                UnityEngine.Object.Destroy(this.wallpaper.gameObject);
            }
            this.wallpaper = this.mapController.SpawnWallpaper("Wallpaper_" + _id.ToString("000"), _id);
            this.wallpaper.SetPosition(this.posX, this.posY, dir);
            this.wallpaper.transform.parent = base.transform;
            this.wallpaper.SetSortingLayer();
            // Wallpaper colliders are removed just like the wall's own in Init.
            foreach (IsoTools.Physics.IsoBoxCollider isoBoxCollider in this.wallpaper.GetComponentsInChildren<IsoTools.Physics.IsoBoxCollider>()) {
                UnityEngine.Object.Destroy(isoBoxCollider);
            }
            // Matches the wall's own z offset set in Init.
            this.wallpaper.mainIsoObj.positionZ = -0.05f;
        }
    }
    public void Preview() {
        // Preview, Block and Free each pass the same state to every original coordinate and to the
        // wallpaper when one exists.
        this.originCoordinates.ForEach(delegate (CoordinateNode oc) {
            oc.Preview();
        });
        if (this.wallpaper != null) {
            this.wallpaper.Preview();
        }
    }
    public void Block() {
        this.originCoordinates.ForEach(delegate (CoordinateNode oc) {
            oc.Block();
        });
        if (this.wallpaper != null) {
            this.wallpaper.Block();
        }
    }
    public void Free() {
        this.originCoordinates.ForEach(delegate (CoordinateNode oc) {
            oc.Free();
        });
        if (this.wallpaper != null) {
            this.wallpaper.Free();
        }
    }
}
