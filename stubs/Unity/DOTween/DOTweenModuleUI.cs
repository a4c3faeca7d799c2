// Stand-in for DOTween's UI module (DOTweenModuleUI shortcuts, on player time) and the DOTween namespaces the app imports unused.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.To(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.value, v => target.value = snapping ? Mathf.RoundToInt(v) : v, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.RoundToInt(y) : y), endValue, duration);
    }
}

namespace DG.Tweening.Core { static class Imported { } }
namespace DG.Tweening.Core.Easing { static class Imported { } }
namespace DG.Tweening.Plugins.Options { static class Imported { } }
