/*
 * Passes this GameObject's name to OnClick when its collider is clicked.
 */
using UnityEngine;

public class OnClickEvent : MonoBehaviour
{
    public System.Action<string> OnClick;

    void OnMouseDown()
    {
        OnClick(this.name);
    }

}
