// Stand-in for the DOTween library: src imports DG.Tweening (QuestPopupState, ReceiveRewardPopupView)
// but calls nothing from it, so this empty internal class only makes the namespace exist.
namespace DG.Tweening
{
    internal static class DOTween
    {
    }
}
