using UnityEngine;

/// <summary>
/// The shop's sideways featured bar; its PackFeaturedGroup tiles sit under TransformItems.
/// </summary>
public class PackFeatured : MonoBehaviour
{
    [HideInInspector]
    public Transform trans;
    public tk2dUIScrollableArea ScrollableArea;
    public Transform TransformItems;

    private void Awake()
    {
        trans = transform;
    }
}
