// Stand-in for the ScatterView library (a surface that scatters pictures), which no registry serves here.
// A Silverlight class library with only what SilverlightApplication2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ScatterView
{
    // A picture on the surface: lifted while it is held with the mouse, dropped when let go.
    public interface IScatterViewContent
    {
        void Lift();
        void Drop();
    }

    // The shadow just behind a picture, lifted and dropped with it.
    public interface IScatterViewShadow
    {
        void Lift();
        void Drop();
    }

    public class ScatterView : Canvas
    {
        private const double ShadowOffset = 4;
        private readonly Random random = new Random();
        private readonly Dictionary<FrameworkElement, FrameworkElement> shadows = new Dictionary<FrameworkElement, FrameworkElement>();
        private int front;
        private FrameworkElement held;
        private Point grip;

        public void AddChild(FrameworkElement content, FrameworkElement shadow)
        {
            shadow.Width = content.Width;
            shadow.Height = content.Height;
            shadows[content] = shadow;
            Children.Add(shadow);
            Children.Add(content);
            content.MouseLeftButtonDown += Content_MouseLeftButtonDown;
            content.MouseMove += Content_MouseMove;
            content.MouseLeftButtonUp += Content_MouseLeftButtonUp;
            BringToFront(content);
            Scatter(content);
        }

        public void ShuffeView()
        {
            foreach (FrameworkElement content in shadows.Keys)
            {
                Scatter(content);
            }
        }

        public void RemoveAllChildren()
        {
            Children.Clear();
            shadows.Clear();
            held = null;
        }

        // Puts the picture, and its shadow, at a random place and angle within the surface.
        private void Scatter(FrameworkElement content)
        {
            double angle = random.NextDouble() * 60 - 30;
            MoveTo(content, random.NextDouble() * Math.Max(0, ActualWidth - content.Width), random.NextDouble() * Math.Max(0, ActualHeight - content.Height));
            foreach (FrameworkElement element in new[] { content, shadows[content] })
            {
                element.RenderTransformOrigin = new Point(0.5, 0.5);
                element.RenderTransform = new RotateTransform { Angle = angle };
            }
        }

        private void MoveTo(FrameworkElement content, double left, double top)
        {
            SetLeft(content, left);
            SetTop(content, top);
            SetLeft(shadows[content], left + ShadowOffset);
            SetTop(shadows[content], top + ShadowOffset);
        }

        private void BringToFront(FrameworkElement content)
        {
            SetZIndex(shadows[content], ++front);
            SetZIndex(content, ++front);
        }

        private void Content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            held = (FrameworkElement)sender;
            grip = e.GetPosition(this);
            held.CaptureMouse();
            BringToFront(held);
            if (held is IScatterViewContent)
            {
                ((IScatterViewContent)held).Lift();
            }
            if (shadows[held] is IScatterViewShadow)
            {
                ((IScatterViewShadow)shadows[held]).Lift();
            }
            e.Handled = true;
        }

        private void Content_MouseMove(object sender, MouseEventArgs e)
        {
            if (held == sender)
            {
                Point position = e.GetPosition(this);
                MoveTo(held, GetLeft(held) + position.X - grip.X, GetTop(held) + position.Y - grip.Y);
                grip = position;
            }
        }

        private void Content_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (held == sender)
            {
                held.ReleaseMouseCapture();
                if (held is IScatterViewContent)
                {
                    ((IScatterViewContent)held).Drop();
                }
                if (shadows[held] is IScatterViewShadow)
                {
                    ((IScatterViewShadow)shadows[held]).Drop();
                }
                held = null;
            }
        }
    }
}
