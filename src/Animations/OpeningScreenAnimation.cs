/*
 * Plays the opening title sequence. Three title pieces slide one after another onto their target
 * positions, and then a white overlay fades in. While the screen is fully white, the title
 * elements are swapped for the main menu, and the overlay fades back out. StartAnimation is the
 * fire-and-forget entry point for the awaited sequence.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Animations
{
    public class OpeningScreenAnimation : MonoBehaviour
    {
        [SerializeField] private GameObject mainMenuScreen;

        [SerializeField] private GameObject titleElements;
        [SerializeField] private GameObject germTitle;
        [SerializeField] private GameObject germTitleTarget;
        [SerializeField] private GameObject jamTitle;
        [SerializeField] private GameObject jamTitleTarget;
        [SerializeField] private GameObject talnoTorTitle;
        [SerializeField] private GameObject talnoTorTitleTarget;
        [SerializeField] private CanvasGroup whiteFlashTransition;

        public void StartAnimation()
        {
            StartAnimationAsync().Forget();
        }

        /// <summary>
        /// Timeline: germTitle moves 1.55–2.55s, jamTitle 3.3–4.3s, talnoTorTitle 5.05–6.05s, flash
        /// in 7.05–8.05s, flash out 8.05–9.05s.
        /// </summary>
        private async UniTask StartAnimationAsync()
        {
            var sequence = DOTween.Sequence();

            // Each interval is a gap after the previous step, so the jam title starts at 2.55 +
            // 0.75 = 3.3 s.
            sequence.AppendInterval(1.55f).Append(germTitle.transform
                    .DOMove(germTitleTarget.transform.position, 1f)
                )
                .AppendInterval(0.75f).Append(jamTitle.transform
                    .DOMove(jamTitleTarget.transform.position, 1f)
                )
                .AppendInterval(0.75f).Append(talnoTorTitle.transform
                    .DOMove(talnoTorTitleTarget.transform.position, 1f)
                )
                .AppendInterval(1f).Append(whiteFlashTransition.DOFade(1f, 1f).OnComplete((() =>
                {
                    // The swap sits in the fade-in's completion so it happens behind the opaque
                    // flash, and the next fade-out then reveals the menu.
                    titleElements.SetActive(false);

                    mainMenuScreen.SetActive(true);
                })))
                .Append(whiteFlashTransition.DOFade(0f, 1f));

            await sequence;
        }
    }
}
