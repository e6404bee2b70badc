/*
 * Base of the game's screens and the switch between them: Activate closes the scene's current main
 * panel, makes this one current, turns its object on, runs OnShow and then sets the banner ad from
 * HasAds. Subclasses give the transform, type and ad choice, and may hook the show and hide steps.
 * A Transform helper for moving objects rides along.
 */
using UnityEngine;

namespace com.norvitia.global
{
    /// <summary>
    /// A screen of the game. Only one main panel shows at a time: SceneMain.CurrentMainPanel.
    /// </summary>
    public abstract class NorvitiaPanel : MonoBehaviour
    {
        public enum PANEL_TYPE
        {
            MAIN,
            POPUP
        }

        public enum PANEL_STATE
        {
            HIDDEN,
            SHOWING
        }

        public PANEL_STATE PanelState = PANEL_STATE.HIDDEN;

        public abstract Transform GetPanelTransform();

        public abstract PANEL_TYPE GetPanelType();

        public abstract bool HasAds();

        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }

        /// <summary>
        /// Subclasses that override this need the base call, or the panel's object stays active and
        /// its state stays SHOWING.
        /// </summary>
        public virtual void OnHideFinished()
        {
            Transform panel = GetPanelTransform();
            if (panel != null)
                panel.gameObject.SetActive(false);
            PanelState = PANEL_STATE.HIDDEN;
        }

        public void Activate()
        {
            SceneMain scene = SceneMain.Instance;
            NorvitiaPanel previous = scene.CurrentMainPanel;
            // Hiding is immediate, with OnHide and OnHideFinished run back to back. Activating the
            // current panel again skips this and reruns OnShow.
            if (previous != null && previous != this)
            {
                previous.OnHide();
                previous.OnHideFinished();
            }

            scene.CurrentMainPanel = this;
            Transform panel = GetPanelTransform();
            if (panel != null)
                panel.gameObject.SetActive(true);
            PanelState = PANEL_STATE.SHOWING;
            OnShow();

            // OnShow may already have handed over to another panel (the loading panel does), which
            // then set the banner itself.
            if (scene.CurrentMainPanel != this)
                return;

            NorvitiaAdSystem adSystem = NorvitiaAdSystem.Instance;
            // Without an ad system the banner is left as it was.
            if (adSystem == null)
                return;
            if (HasAds())
                adSystem.ShowBannerAd();
            else
                adSystem.HideBannerAd();
        }
    }

    public static class TransformExtensions
    {
        /// <summary>
        /// Keeps the local depth: moving to (1, 2, 5) from a local z of 3 gives (1, 2, 3).
        /// </summary>
        public static void SetWithCurrentZ(this Transform trans, Vector3 position)
        {
            trans.localPosition = new Vector3(position.x, position.y, trans.localPosition.z);
        }
    }
}
