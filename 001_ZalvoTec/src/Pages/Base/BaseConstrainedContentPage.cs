/*
 * Builds the root layout for content pages whose children are placed with RelativeLayout
 * constraints. The sealed SetupView adds a full-size background image from the view model's
 * BackgroundImage path. It then lets the subclass add its views to the same layout and set their
 * constraints, and only then makes the layout the page content.
 */
using ZalvoTec.Helpers;
using ZalvoTec.ViewModels.Base;
using Xamarin.Forms;

namespace ZalvoTec.Pages.Base
{
    public abstract class BaseConstrainedContentPage<T> : BaseContentPage<T> where T: BaseViewModel
    {
        private Image _customBackgroundImage;

        protected abstract void SetupView(RelativeLayout rl);
        protected abstract void SetupConstraints();
        
        protected Image CustomBackgroundImage
        {
            get => _customBackgroundImage;
            private set
            {
                if (Equals(_customBackgroundImage, value)) return;
                _customBackgroundImage = value;
                OnPropertyChanged();
            }
        }

        protected sealed override void SetupView()
        {
            var mainRelativeLayout = new RelativeLayout();
            // This is added before any subclass child, so later children draw over it. The
            // Constant(0) origin plus the parent width and height make it cover the whole layout,
            // and AspectFill crops rather than letterboxes.
            mainRelativeLayout.Children.Add(
                CustomBackgroundImage = new Image
                {
                    Aspect = Aspect.AspectFill, 
                    Source = SvgImageSource.FromPath(ViewModel.BackgroundImage),
                }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.RelativeToParent(p => p.Height));
            
            // Views are added before constraints are set, because SetupConstraints refers to views
            // created in SetupView.
            SetupView(mainRelativeLayout);
            SetupConstraints();
            
            Content = mainRelativeLayout;
        }

    }
}
