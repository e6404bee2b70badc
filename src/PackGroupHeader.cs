using UnityEngine;

/// <summary>
/// The header of an opened shop pack (also the tall premium header), with its buy button.
/// </summary>
public class PackGroupHeader : MonoBehaviour
{
    [HideInInspector]
    public Transform trans;
    public PackDataGroup ThePackDataGroup;
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelButtonBuy;
    public tk2dTextMesh LabelDescription;
    public GameObject GoButtonBuy;

    private void Awake()
    {
        trans = transform;
    }
}
