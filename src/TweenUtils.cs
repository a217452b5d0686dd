using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Popup animations.
/// </summary>
public static class TweenUtils
{
    private const float FADE_DURATION = 0.2f;

    /// <summary>
    /// Shows go at once and grows it in, or shrinks it out and hides it at the end; a running
    /// animation of the same popup is replaced.
    /// </summary>
    public static void AnimateFadeInOut(bool show, ref Sequence seq, GameObject go, Action<bool> setActive)
    {
        if (seq != null)
        {
            seq.Kill();
        }
        if (show)
        {
            setActive(true);
            go.transform.localScale = Vector3.zero;
        }
        seq = DOTween.Sequence().Append(go.transform.DOScale(show ? 1f : 0f, FADE_DURATION));
        if (!show)
        {
            seq.OnComplete(() => setActive(false));
        }
    }
}
