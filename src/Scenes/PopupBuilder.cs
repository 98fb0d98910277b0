using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The Game scene's popups: the PopupManager, and for every popup its state under the machine
    /// and its view under the canvas (closed by its state's Init), with the prefabs the views
    /// fill their lists from.
    /// </summary>
    public static class PopupBuilder
    {
        public static void Build(GameSceneContext context)
        {
            GameObject managerObject = new GameObject("PopupManager");
            managerObject.transform.SetParent(context.Managers.transform, false);
            PopupManager manager = managerObject.AddComponent<PopupManager>();
            SceneBuilder.SetField(manager, "_fsm", context.Machine);

            // A popup that opens on top of others is made before them, so a click on a button name
            // they share (CloseButton ...) finds the top one first; the views are then put in the
            // reverse order, so the later a popup can open, the further in front it is.
            int firstView = context.Canvas.transform.childCount;
            PopupMessages.Build(context);
            PopupSettings.Build(context);
            PopupSocial.Build(context);
            PopupBuildings.Build(context);
            PopupShop.Build(context);
            PopupQuests.Build(context);
            ReverseOrder(context.Canvas.transform, firstView);

            // Shown over everything while, for example, an advert plays.
            GameObject overlay = SceneBuilder.Child(context.Canvas, "FullscreenOverlay");
            overlay.AddComponent<Image>().color = Color.black;
            overlay.SetActive(false);
            SceneBuilder.SetField(manager, "_overlay", overlay);
        }

        private static void ReverseOrder(Transform parent, int first)
        {
            int last = parent.childCount - 1;
            for (int i = first; i < last; i++)
            {
                parent.GetChild(last).SetSiblingIndex(i);
            }
        }
    }
}
