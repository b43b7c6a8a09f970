/*
 * The visual tile spawned by Floor. It sorts its sprites by grid position and forwards preview,
 * block, free and edit-outline states to its coordinate nodes.
 */
using UnityEngine;
using IsoTools;

public class FloorTile : IsoGameObject
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int _x = 0, int _y = 0)
    {
        base.Init(_x, _y);
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject obj in isoObjList)
        {
            foreach (CoordinateNode node in dictCoordinates[obj])
            {
                // Example: maxSize 100, maxY 10, cell (2,3), node (0,0) gives (100 - 23) * -1 =
                // -77. Cells further along x*maxY+y get a higher order and draw in front.
                int order = (mapController.maxSize - ((newX + node.x) * mapController.maxY + newY + node.y)) * -1;
                node.SetSpriteSortingOrder(order);
            }
        }
    }

    public void Preview()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Preview();
        });
    }

    public void Block()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Block();
        });
    }

    public void Free()
    {
        originCoordinates.ForEach(oc =>
        {
            oc.Free();
        });
    }

    public void SetEditMode(bool isEdit)
    {
        originCoordinates.ForEach(oc =>
        {
            // In edit mode every node shows a black outline; passing false turns the outlines off.
            oc.UpdateOutline(isEdit, Color.black);
        });
    }
}
