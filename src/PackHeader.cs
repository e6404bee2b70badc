using UnityEngine;

/// <summary>
/// A text header of the list (also the manage list's header), with an optional progress label.
/// </summary>
public class PackHeader : MonoBehaviour
{
    [HideInInspector]
    public Transform trans;
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelProgress;

    private void Awake()
    {
        trans = transform;
    }
}
