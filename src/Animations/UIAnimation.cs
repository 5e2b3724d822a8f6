using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Animations
{
    /// <summary>
    /// Void methods fire and forget so Unity events can call them; Async versions let callers await
    /// completion.
    /// </summary>
    public class UIAnimation : MonoBehaviour
    {
        // Animate with non-return message (AnimationEvent function conflict)
        public void Animate()
        {
            PerformAnimation().Forget();
        }

        // Open the ui panel enter animation v
        public void OnEnterAnimation()
        {
            PerformOnEnterAnimation().Forget();
        }

        // Open the ui panel exit animation v
        public void OnExitAnimation()
        {
            PerformOnExitAnimation().Forget();
        }

        // Animate with return message (for the manual animation stuff) non-void
        public async UniTask AnimateAsync()
        {
            await PerformAnimation();
        }

        // Open the ui panel enter animation non-void
        public async UniTask OnEnterAnimationAsync()
        {
            await PerformOnEnterAnimation();
        }

        // Open the ui panel exit animation non-void
        public async UniTask OnExitAnimationAsync()
        {
            await PerformOnExitAnimation();
        }

        protected void CancelAnimation()
        {
            // Cancels the current source and replaces it, so the field holds an uncancelled source
            // afterwards.
            CancellationSource.Cancel();
            CancellationSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Default logs a warning and waits one frame, so awaiting callers still finish.
        /// </summary>
        protected virtual async UniTask PerformAnimation()
        {
            Debug.LogWarning("Performed Animation Without Overriding Method");
            await UniTask.Yield();
        }


        protected virtual async UniTask PerformOnEnterAnimation()
        {
            Debug.LogWarning("Performed On Enter Animation Without Overriding Method");
            await UniTask.Yield();
        }

        protected virtual async UniTask PerformOnExitAnimation()
        {
            Debug.LogWarning("Performed On Exit Animation Without Overriding Method");
            await UniTask.Yield();
        }


        protected CancellationTokenSource CancellationSource = new();
    }
}
