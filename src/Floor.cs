/*
 * One ground cell of the map grid. Init places it, removes its collider and spawns a FloorTile
 * child for the requested id, and both are pushed back to z -0.05. SetSortingOrder shows the
 * side-thickness sprites only on the x=0 and y=0 edges and orders those edge sprites one step
 * behind the tile formula. Preview, Block and Free pass the state to the floor's coordinate nodes
 * and its tile.
 */
using IsoTools;
using IsoTools.Physics;
using UnityEngine;

public class Floor : IsoGameObject
{
    public GameObject floorLeftTickness, floorRightTickness;

    public FloorTile floorTile;

    public int index = 0;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int _index, int _x, int _y, int _floorTileId = 1)
    {
        Init(_x, _y);
        index = _index;

        // Floors keep no IsoBoxCollider after Init.
        Destroy(GetComponent<IsoBoxCollider>());

        SetAndChangeFloorTile(_floorTileId);

        mainIsoObj.positionZ = -0.05f;
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject obj in isoObjList)
        {
            foreach (CoordinateNode node in dictCoordinates[obj])
            {
                // The left side shows only in column x=0, and the right side only in row y=0.
                floorLeftTickness.SetActive(newX == 0);

                floorRightTickness.SetActive(newY == 0);

                if (newX == 0 || newY == 0)
                {
                    // Example: maxSize 100, maxY 10, cell (0,3), node (0,0) gives (100 - 3) * -1 -
                    // 1 = -98, one below the -97 FloorTile gives the same cell. Non-edge floors
                    // get no order set here.
                    int order = (mapController.maxSize - ((newX + node.x) * mapController.maxY + newY + node.y)) * -1 - 1;
                    node.SetSpriteSortingOrder(order);
                }
            }
        }
    }

    public void InEditMode(bool isInEditMode)
    {
        floorTile.SetEditMode(isInEditMode);
    }

    /// <summary>
    /// Does nothing when the id is unchanged. Otherwise it replaces the tile, loaded by name padded
    /// to three digits: id 7 gives "Floor_007".
    /// </summary>
    public void SetAndChangeFloorTile(int _id)
    {
        if (id != _id)
        {
            id = _id;

            if (floorTile != null)
            {
                Destroy(floorTile.gameObject);
            }

            floorTile = mapController.SpawnFloorTile("Floor_" + _id.ToString("000"), _id);
            floorTile.SetPosition(posX, posY);
            floorTile.transform.parent = transform;
            floorTile.SetEditMode(mapController.isEditMode);
            // The child tile loses its colliders and is pushed to the same depth as the floor.
            foreach (IsoBoxCollider col in floorTile.GetComponentsInChildren<IsoBoxCollider>())
            {
                Destroy(col);
            }
            floorTile.mainIsoObj.positionZ = -0.05f;
        }
    }

    public void Preview()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Preview();
        });

        if (floorTile != null)
        {
            floorTile.Preview();
        }
    }

    public void Block()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Block();
        });

        if (floorTile != null)
        {
            floorTile.Block();
        }
    }

    public void Free()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Free();
        });

        if (floorTile != null)
        {
            floorTile.Free();
        }
    }
}
