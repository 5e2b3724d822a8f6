/*
 * Fades a notification in as soon as its object is enabled, keeps it shown for three seconds,
 * fades it out, and then destroys the whole GameObject.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Animations
{
    public class NotificationAnimation : UIAnimation
    {
        [SerializeField] private CanvasGroup canvasGroup;
        public TextMeshProUGUI notificationTitle;

        public void OnEnable()
        {
            StartNotification().Forget();
        }

        private async UniTask StartNotification()
        {
            await OnEnterAnimationAsync();
            // Runs only after the fade-out ends, so the object lives about 3.8 s after being
            // enabled.
            Destroy(gameObject);
        }

        protected override async UniTask PerformOnEnterAnimation()
        {
            CancelAnimation();

            var sequence = DOTween.Sequence();

            sequence
                .Append(canvasGroup.DOFade(1.0f, 0.4f).SetEase(Ease.InExpo))
                .AppendInterval(3f)
                .Append(canvasGroup.DOFade(0.0f, 0.4f).SetEase(Ease.InExpo));

            await sequence;
        }
    }
}
