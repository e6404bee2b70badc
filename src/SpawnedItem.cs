using UnityEngine;

// A pooled list object and its tile (null for headers), despawned by ClearSpawnedItems.
public class SpawnedItem
{
    public Transform trans;
    public PackBase packBase;

    public SpawnedItem(Transform trans, PackBase packBase)
    {
        this.trans = trans;
        this.packBase = packBase;
    }
}
