using UnityEngine;

/// <summary>
/// The purchase flow's waiting indicator.
/// </summary>
public class BuyBehaviour : MonoBehaviour
{
    public GameObject GoWaiting;

    public void StopWaiting()
    {
        if (GoWaiting != null)
            GoWaiting.SetActive(false);
    }
}
