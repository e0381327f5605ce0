/*
 * Base for popup pages built on a RelativeLayout. The constructor autowires the view model, then
 * synchronously builds the view, sets constraints and installs the layout as content. Bindings are
 * applied only after that, so subclasses bind to views that already exist.
 */
using ZalvoTec.ViewModels.Base;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZalvoTec.Pages.Base
{
    public abstract class BaseConstrainedPopupPage<T> : PopupPage where T: BaseViewModel
    {
        public T ViewModel => (T)BindingContext;

        protected BaseConstrainedPopupPage()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            Initialize();
        }

        private void Initialize()
        {
            SetupView();
            SetupBindings();
        }

        private void SetupView()
        {
            var rl = new RelativeLayout();
            
            SetupView(rl);
            SetupConstraints();
            
            Content = rl;
        }

        protected abstract void SetupBindings();

        protected abstract void SetupView(RelativeLayout rl);

        protected abstract void SetupConstraints();
    }
}
