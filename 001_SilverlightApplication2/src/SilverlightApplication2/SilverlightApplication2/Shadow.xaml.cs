/*
 * Shadow for a scatter view item whose opacity is animated: Drop fades LayoutRoot toward 0.9 with
 * an ease-out curve and Lift toward 0.5 with an ease-in curve, each with a time of 0.5.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using agTweener;
using ScatterView;

namespace SilverlightApplication2
{
    public partial class Shadow : UserControl, IScatterViewShadow
    {
        /// <summary>
        /// Latest tween on LayoutRoot; each call removes it first so only one opacity animation
        /// runs at a time.
        /// </summary>
        TweenListItem _Tween;
        public Shadow()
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

            param.Opacity = 0.9;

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

            param.Opacity = 0.5;
            param.time = 0.5;
            param.transition = TransitionType.easeInExpo;

            _Tween = Tweener.addTween(this.LayoutRoot, param);
        }
    }
}
