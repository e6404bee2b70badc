using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu after a finished puzzle; it keeps the pack to recommend next.
/// </summary>
public class FinishedMenuBehaviour : MonoBehaviour
{
    public PackDataGroup NextRecommended;

    public void PrepareNextRecommended()
    {
        NextRecommended = null;
        List<PackDataGroup> recommended = SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData;
        for (int i = 0; i < recommended.Count; i++)
        {
            if (recommended[i] != null && !recommended[i].IsBought)
            {
                NextRecommended = recommended[i];
                return;
            }
        }
    }
}
