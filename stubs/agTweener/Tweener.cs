// Stand-in for the agTweener animation library, which no registry serves here.
// A Silverlight class library with only what SilverlightApplication2 calls: an element's Opacity, and the
// ScaleX/ScaleY of the ScaleTransform that is its RenderTransform, eased from their present values to those a TweenParameter sets.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace agTweener
{
    public enum TransitionType
    {
        easeInExpo,
        easeOutExpo
    }

    public class TweenParameter
    {
        public double? Opacity;
        public double? ScaleX;
        public double? ScaleY;
        public double time;
        public TransitionType transition;
    }

    public class TweenListItem
    {
        private readonly UIElement element;
        private readonly TweenParameter parameter;
        private readonly ScaleTransform scale;
        private readonly double opacity;
        private readonly double scaleX;
        private readonly double scaleY;
        private readonly DateTime start = DateTime.UtcNow;

        internal TweenListItem(UIElement element, TweenParameter parameter)
        {
            this.element = element;
            this.parameter = parameter;
            scale = element.RenderTransform as ScaleTransform ?? new ScaleTransform();
            opacity = element.Opacity;
            scaleX = scale.ScaleX;
            scaleY = scale.ScaleY;
        }

        // Moves each value that the parameter sets as far as the time gone by, eased, takes it; true at the end.
        internal bool Step()
        {
            double t = Math.Min(1, (DateTime.UtcNow - start).TotalSeconds / parameter.time);
            double eased = parameter.transition == TransitionType.easeInExpo
                ? (t == 0 ? 0 : Math.Pow(2, 10 * (t - 1)))
                : (t == 1 ? 1 : 1 - Math.Pow(2, -10 * t));
            if (parameter.Opacity.HasValue)
            {
                element.Opacity = opacity + (parameter.Opacity.Value - opacity) * eased;
            }
            if (parameter.ScaleX.HasValue)
            {
                scale.ScaleX = scaleX + (parameter.ScaleX.Value - scaleX) * eased;
            }
            if (parameter.ScaleY.HasValue)
            {
                scale.ScaleY = scaleY + (parameter.ScaleY.Value - scaleY) * eased;
            }
            return t >= 1;
        }
    }

    public static class Tweener
    {
        private static readonly List<TweenListItem> tweens = new List<TweenListItem>();

        public static TweenListItem addTween(UIElement element, TweenParameter parameter)
        {
            TweenListItem item = new TweenListItem(element, parameter);
            if (tweens.Count == 0)
            {
                CompositionTarget.Rendering += Rendering;
            }
            tweens.Add(item);
            return item;
        }

        // Stops the animation where it is.
        public static void RemoveTween(TweenListItem item)
        {
            if (tweens.Remove(item) && tweens.Count == 0)
            {
                CompositionTarget.Rendering -= Rendering;
            }
        }

        private static void Rendering(object sender, EventArgs e)
        {
            foreach (TweenListItem item in tweens.ToArray())
            {
                if (item.Step())
                {
                    RemoveTween(item);
                }
            }
        }
    }
}
