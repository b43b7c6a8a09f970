using UnityEngine;

/// <summary>
/// Colours the item and reward labels share: red for what is short, green for what is enough.
/// </summary>
public static class DessertConfig
{
    public static readonly Color redColor = new Color(0.86f, 0.16f, 0.16f);
    public static readonly Color redColorOutline = new Color(0.45f, 0.05f, 0.05f);
    public static readonly Color greenColor = new Color(0.2f, 0.6f, 0.2f);
    public static readonly Color brownColor = new Color(0.45f, 0.28f, 0.15f);
}
