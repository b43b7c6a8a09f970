/*
 * Marks a single spot where a staff member stands, as a placeable decoration. A StaffPosition is
 * created on the first SetPosition at offset (0,0), so its map coordinates follow the decoration's
 * position. The marker's visuals and collider are switched by the static edit-mode event: shown in
 * edit mode, hidden otherwise. GetAvailableStaffWalkNode gives a walkable neighbour of the spot.
 */
using System.Collections.Generic;
using UnityEngine;
using IsoTools.Physics;

public class StaffPosDecoration : Decoration
{
    


    private StaffPosition _staffPosition;
    public StaffPosition staffPosition
    {
        get
        {
            return this._staffPosition;
        }
    }
    


    private IsoBoxCollider _isoBoxCollider;

    protected override void Awake()
    {
        base.Awake();
        // The handler is added in Awake and removed in OnDestroy, so the static event stops
        // calling this object once it is destroyed.
        SimpleBroadcastEvent.eventOnSetEditMode += this.OnSetEditMode;
    }


    private void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnSetEditMode -= this.OnSetEditMode;
    }

    public void Init(DecorationInstanceData _decorationInstance)
    {
        this.Init(_decorationInstance.x, _decorationInstance.y, _decorationInstance.direction);

        this.decorationInstance = _decorationInstance;
        // Placing the decoration on the map marks its instance data as no longer in inventory.
        this.decorationInstance.isInventory = false;
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        base.Init(_x, _y, _dir, true, true);
        if (_isoBoxCollider == null)
        {
            _isoBoxCollider = this.mainIsoObj.GetComponent<IsoTools.Physics.IsoBoxCollider>();
        }
        this.storable = false;
        this.SetPosition(_x, _y);
    }

    protected override void Update()
    {
        
    }

    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);
        // Created only once. Later moves need only the direction updated, because mapX and mapY
        // are computed from the decoration's current position.
        if (this._staffPosition == null)
        {
            this._staffPosition = new StaffPosition(0, 0, newDirection, this);
        }
        this._staffPosition.direction = newDirection;
    }

    public void StartRotate()
    {
        base.StartRotate();
    }

    public Node GetAvailableStaffWalkNode()
    {
        List<Node> possibleNode = this.mapController.GetNeighboursNode(new Node(this.staffPosition.mapX, this.staffPosition.mapY));
        // Returns the first walkable neighbour in the order GetNeighboursNode gives, or null when
        // none is walkable.
        Node node = possibleNode.Find(n => n.walkable == true);
        if (node != null)
        {
            return node;
        }
        return null;
    }

    /// <summary>
    /// Entering edit mode frees the spot. Leaving edit mode hides the marker and its collider but
    /// does not change availability.
    /// </summary>
    private void OnSetEditMode(bool edit) {
        if (edit)
        {
            this.staffPosition.available = true;
        }

        this.directionIsoObjDic[this.currentDirection].gameObject.SetActive(edit);
        this._isoBoxCollider.enabled = edit;
    }
}

/// <summary>
/// A staff spot given as an offset from its owning decoration. For example, a decoration at (10,4)
/// with offset (1,0) gives mapX 11 and mapY 4.
/// </summary>
public class StaffPosition {
    public int x;
    public int y;
    public DecorationDirection direction;
    public bool available;
    public Decoration deco;

    public StaffPosition() { }

    public StaffPosition(int _x, int _y, DecorationDirection _direction, Decoration _deco) {
        this.x = _x;
        this.y = _y;
        this.direction = _direction;
        this.deco = _deco;
        this.available = true;
    }

    public int mapX {
        get {
            return this.deco.posX + this.x;
        }
    }

    public int mapY {
        get {
            return this.deco.posY + this.y;
        }
    }


}
