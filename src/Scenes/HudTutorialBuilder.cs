using System;
using System.Collections;
using CIG;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The tutorial's UI and its manager: the advisor's dialog, the mask over the shop's first item
    /// and the CIGTutorialManager that drives them through the HUD state and the machine.
    /// </summary>
    public static class HudTutorialBuilder
    {
        private const string StorageKey = "CIGTutorialManager";

        /// <summary>
        /// The hole over the shop popup's first item, in the canvas' space from its centre.
        /// </summary>
        private static readonly Rect ShopFirstItemRect = new Rect(-560f, -40f, 300f, 420f);

        public static void Build(GameSceneContext context, HUDState hudState)
        {
            TutorialDialog dialog = BuildDialog(context.Canvas);
            TutorialMaskView mask = BuildMask(context.Canvas);

            // On the managers' object, which starts before the state machine: the saved step is
            // loaded before the HUD state first checks the quit-tutorial button.
            GameObject managerObject = context.Managers;
            Serializing serializing = managerObject.AddComponent<Serializing>();
            serializing.StorageKey = StorageKey;
            serializing.StorageLifecycle = StorageLifecycle.Game;

            CIGTutorialManager manager = managerObject.AddComponent<CIGTutorialManager>();
            SceneBuilder.SetField(manager, "_hudState", hudState);
            SceneBuilder.SetField(manager, "_fsm", context.Machine);
            SceneBuilder.SetField(manager, "_serializing", serializing);
            SceneBuilder.SetField(manager, "_tutorialDialog", dialog);
            SceneBuilder.SetField(manager, "_mask", mask);
            SceneBuilder.SetField(manager, "_maskRects", MaskRects(CIGTutorialManager.MaskType.ShopPopupFirstShopItem, ShopFirstItemRect));
        }

        /// <summary>
        /// The speech bubble with its text, an advisor on either side and the overlay behind; a tap
        /// on the bubble or the overlay closes it.
        /// </summary>
        private static TutorialDialog BuildDialog(GameObject canvas)
        {
            GameObject dialogObject = SceneBuilder.Child(canvas, "TutorialDialog");
            TutorialDialog dialog = dialogObject.AddComponent<TutorialDialog>();

            GameObject overlay = SceneBuilder.Button(dialogObject, "TutorialOverlay", dialog.OnDialogClicked).gameObject;
            GameObject leftAdvisor = SceneBuilder.Child(dialogObject, "LeftAdvisor");
            leftAdvisor.AddComponent<Image>().sprite = SceneBuilder.Sprite("tutorial_advisor");
            GameObject rightAdvisor = SceneBuilder.Child(dialogObject, "RightAdvisor");
            rightAdvisor.AddComponent<Image>().sprite = SceneBuilder.Sprite("tutorial_advisor");
            Button bubble = SceneBuilder.Button(dialogObject, "TutorialBubble", dialog.OnDialogClicked);

            SceneBuilder.SetField(dialog, "_text", SceneBuilder.Label(bubble.gameObject, "Text"));
            SceneBuilder.SetField(dialog, "_leftAdvisor", leftAdvisor);
            SceneBuilder.SetField(dialog, "_rightAdvisor", rightAdvisor);
            SceneBuilder.SetField(dialog, "_overlay", overlay);
            dialogObject.SetActive(false);
            return dialog;
        }

        private static TutorialMaskView BuildMask(GameObject canvas)
        {
            GameObject maskObject = SceneBuilder.Child(canvas, "TutorialMask");
            maskObject.AddComponent<Image>();
            TutorialMaskView mask = maskObject.AddComponent<TutorialMaskView>();
            GameObject hole = SceneBuilder.Child(maskObject, "Hole");
            SceneBuilder.Text(hole, "Sign").text = "[ ]";
            GameObject holeBlocker = SceneBuilder.Child(hole, "HoleBlocker");
            holeBlocker.AddComponent<Image>();
            SceneBuilder.SetField(mask, "_hole", hole.GetComponent<RectTransform>());
            SceneBuilder.SetField(mask, "_holeBlocker", holeBlocker);
            maskObject.SetActive(false);
            return mask;
        }

        /// <summary>
        /// CIGTutorialManager's list of its private MaskRect entries, with the one given.
        /// </summary>
        private static object MaskRects(CIGTutorialManager.MaskType type, Rect rect)
        {
            Type maskRectType = typeof(CIGTutorialManager).GetNestedType("MaskRect", System.Reflection.BindingFlags.NonPublic);
            object maskRect = Activator.CreateInstance(maskRectType, true);
            SceneBuilder.SetField(maskRect, "_type", type);
            SceneBuilder.SetField(maskRect, "_rect", rect);
            IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(maskRectType));
            list.Add(maskRect);
            return list;
        }
    }
}
