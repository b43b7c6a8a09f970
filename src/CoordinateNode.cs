/*
 * Represents one isometric tile cell at grid position x,y and gathers the renderers and animators
 * found under a child named after its coordinates. When built from an IsoObject, it collects those
 * parts and a SortingGroup. The other methods then apply colour tints, sorting order and layer,
 * animator states and an outline to all of them at once. When built from coordinates only, the
 * lists stay empty and the group stays null, so those methods change nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Rendering;
using IsoTools;

public class CoordinateNode
{
    public int x;
    public int y;
    public List<SpriteRenderer> spriteList = new List<SpriteRenderer>();
    public List<Animator> animatorList = new List<Animator>();
    public SortingGroup sortingGroup;
    public int spriteSortingOrder;

    public CoordinateNode(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public CoordinateNode(int _x, int _y, IsoObject isoObj)
    {
        x = _x;
        y = _y;
        // The child is matched by a name of the form "x,y", for example "3,5" for x = 3, y = 5. If
        // no such child exists, the node keeps empty lists.
        Transform transform = isoObj.transform.FindChildRecursively(_x + "," + _y);

        if (transform != null)
        {
            sortingGroup = transform.GetComponent<SortingGroup>();
            // A SortingGroup is added when missing, so the order and layer set later apply to
            // every sprite under the cell as one unit.
            if (sortingGroup == null)
            {
                sortingGroup = transform.gameObject.AddComponent<SortingGroup>();
            }

            spriteList = transform.GetComponentsInChildren<SpriteRenderer>().ToList();
            foreach (SpriteRenderer spriteRenderer in spriteList)
            {
                // Inside the group, sprites whose names contain "Front" draw at order 2, above
                // those containing "Back" at order 0. Other sprites keep their own order.
                if (spriteRenderer.name.Contains("Front"))
                {
                    spriteRenderer.sortingOrder = 2;
                }

                if (spriteRenderer.name.Contains("Back"))
                {
                    spriteRenderer.sortingOrder = 0;
                }
            }

            animatorList = transform.GetComponentsInChildren<Animator>().ToList();
        }
    }

    public void SetSpriteSortingOrder(int spriteSortingOrder)
    {
        if (sortingGroup != null)
        {
            sortingGroup.sortingOrder = spriteSortingOrder;
        }

        // The order is recorded even when there is no group to apply it to.
        this.spriteSortingOrder = spriteSortingOrder;
    }

    public void SetSortingLayer(SortingLayerName sortingLayer)
    {
        if (sortingGroup != null)
        {
            sortingGroup.sortingLayerName = sortingLayer.ToString();
        }
    }

    public void Preview()
    {
        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
            // Preview tints every sprite green, Free resets them to white and Block tints them
            // red.
            spriteRenderer.color = new Color(0f, 1f, 0f, 1f);
        }
    }

    public void Free()
    {
        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
            spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void Block()
    {
        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
            spriteRenderer.color = new Color(1f, 0f, 0f, 1f);
        }
    }

    public void SetAnimatiorState(AnimatorState state)
    {
        if (animatorList.Count > 0)
        {
            foreach (Animator anim in animatorList)
            {
                anim.Play(state.ToString());
            }
        }
    }

    public void SetAnimatiorState(string state)
    {
        if (animatorList.Count > 0)
        {
            foreach (Animator anim in animatorList)
            {
                anim.Play(state);
            }
        }
    }

    public void UpdateOutline(bool outline, Color color)
    {
        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();  
            // The renderer's current block is read first so its other per-renderer properties are
            // kept. A property block changes this one renderer without creating a new material.
            spriteRenderer.GetPropertyBlock(propertyBlock);  
            propertyBlock.SetFloat("_Outline", outline ? 1f : 0);  
            propertyBlock.SetColor("_OutlineColor", color);  
            spriteRenderer.SetPropertyBlock(propertyBlock);  
        }
    }
}
