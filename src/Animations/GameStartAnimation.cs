/*
 * Slides a title from an exit anchor to an entry anchor, plays the feedbacks once it arrives,
 * holds it for two seconds, then slides it back out. The whole sequence is awaited through the
 * UIAnimation base.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Animations
{
    public class GameStartAnimation : UIAnimation
    {
        public GameObject title;
        public Transform inTransform;
        public Transform outTransform;
        public MMF_Player mmfPlayer;

        private void Start()
        {
            // Parks the title at the exit point so that the first move starts from off screen.
            title.transform.position = outTransform.position;
        }

        protected override async UniTask PerformAnimation()
        {
            CancelAnimation();

            var sequence = DOTween.Sequence();

            // Total run is 2.8 s: 0.4 s in, 2 s hold, 0.4 s out.
            sequence
                .Append(title.transform.DOMove(inTransform.position, 0.4f).SetEase(Ease.InExpo)
                    .OnComplete(() => { mmfPlayer.PlayFeedbacks(); }))
                .AppendInterval(2f)
                .Append(title.transform.DOMove(outTransform.position, 0.4f).SetEase(Ease.InExpo));

            await sequence;
        }

        private void AnimationEvent()
        {
            mmfPlayer.PlayFeedbacks();
        }
    }
}
