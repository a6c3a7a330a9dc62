/*
 * Scatter view content showing one image that also serves as its own shadow: Lift animates
 * LayoutRoot's scale to 1.1 with an ease-in curve and Drop returns it to 1 with an ease-out curve,
 * each with a time of 0.5.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ScatterView;
using agTweener;

namespace SilverlightApplication2
{
    public partial class Thumbnail : UserControl,IScatterViewContent,IScatterViewShadow
    {
        /// <summary>
        /// Most recent scale tween, kept so the next Lift or Drop removes it instead of running
        /// alongside it.
        /// </summary>
        TweenListItem _Tween;

        public event RoutedEventHandler Clicked;

        public Thumbnail()
        {
            InitializeComponent();
        }


        public void Drop()
        {
            if (_Tween != null)
            {
                Tweener.RemoveTween(_Tween);
            }

            TweenParameter param = new TweenParameter();

            param.ScaleX = 1;
            param.ScaleY = 1;

            param.time = 0.5;
            param.transition = TransitionType.easeOutExpo;

            _Tween = Tweener.addTween(this.LayoutRoot, param);
        }

        public void Lift()
        {
            if (_Tween != null)
            {
                Tweener.RemoveTween(_Tween);
            }

            TweenParameter param = new TweenParameter();

            param.ScaleX = 1.1;
            param.ScaleY = 1.1;
            param.time = 0.5;
            param.transition = TransitionType.easeInExpo;

            _Tween = Tweener.addTween(this.LayoutRoot, param);
        }

        /// <summary>
        /// These overrides have empty bodies, so mouse enter and leave do nothing here.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ZoomBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Clicked != null)
            {
            }
        }
    }
}
