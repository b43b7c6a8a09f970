/*
 * Lets wallpaper reuse the wall decoration's facing, rotation and placement. It draws one order
 * step below a decoration on the same cell, can move onto the WallPaper sorting layer and can show
 * its nodes in preview state.
 */
using IsoTools;
using UnityEngine;

public class Wallpaper : WallDecoration
{
    public Wallpaper()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int _x = 0, int _y = 0, WallDecorationDirection dir = WallDecorationDirection.Left)
    {
        base.Init(_x, _y, dir);
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject isoObject in isoObjList)
        {
            foreach (CoordinateNode oc in dictCoordinates[isoObject])
            {
                int plusXPos = newX == mapController.maxX - 1 ? 1 : 0;
                int plusYPos = newY == mapController.maxY - 1 ? 1 : 0;

                var widthValue = newX + oc.x + plusXPos + newY + oc.y + plusYPos;

                var originSortingOrder =
                    (mapController.maxSize * 4) -
                    (widthValue * 4);

                // The offset is 2 here against 1 in WallDecoration, so on equal cells wallpaper
                // sorts beneath decorations.
                oc.SetSpriteSortingOrder(originSortingOrder - 2);
            }
        }
    }

    public void SetSortingLayer()
    {
        foreach (IsoObject isoObject in isoObjList)
        {
            foreach (CoordinateNode oc in dictCoordinates[isoObject])
            {
                // Applied to the nodes of every facing, including hidden ones.
                oc.SetSortingLayer(SortingLayerName.WallPaper);
            }
        }
    }

    public void Preview()
    {
        originCoordinates.ForEach(oc => { oc.Preview(); });
    }
}
