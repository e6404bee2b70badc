using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the list's scrollbar while the list moves and hides it again a moment later.
/// </summary>
public class ScrollHelperBehavior : MonoBehaviour
{
    public GameObject GoScrollbar;

    private float hideAfterSeconds = 0;

    public void FadeInScrollbar(float seconds)
    {
        GoScrollbar.SetActive(true);
        hideAfterSeconds = seconds;
        // Restarted by name, so each call starts the wait again.
        StopCoroutine("ThreadHideScrollbar");
        StartCoroutine("ThreadHideScrollbar");
    }

    private IEnumerator ThreadHideScrollbar()
    {
        yield return new WaitForSeconds(hideAfterSeconds);
        GoScrollbar.SetActive(false);
    }
}
