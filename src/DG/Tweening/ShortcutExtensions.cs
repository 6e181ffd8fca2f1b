/*
 * Adds DOTween alpha-fade shortcuts for NGUI sprites, labels and widgets. Each one wraps the
 * target's color in a getter and setter, and tweens only its alpha toward endValue over duration.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade ( this UISprite target, float endValue, float duration )
        {
            return DOTween.ToAlpha ( () => target.color, x => target.color = x, endValue, duration );
        }

        public static Tweener DOFade ( this UILabel target, float endValue, float duration )
        {
            return DOTween.ToAlpha ( () => target.color, x => target.color = x, endValue, duration );
        }

        public static Tweener DOFade ( this UIWidget target, float endValue, float duration )
        {
            return DOTween.ToAlpha ( () => target.color, x => target.color = x, endValue, duration );
        }
    }
}
