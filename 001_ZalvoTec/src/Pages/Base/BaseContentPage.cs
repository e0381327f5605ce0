/*
 * Captures the iOS safe-area insets once for the whole app, and gives pages a base that waits for
 * them before building. The first SafeAreaContentPage to appear completes a shared static task.
 * BaseContentPage awaits that task from its constructor, then runs SetupView and SetupBindings in
 * that order. Destroy releases the view model.
 */
using System.Threading.Tasks;
using ZalvoTec.Helpers;
using ZalvoTec.ViewModels.Base;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalvoTec.Pages.Base
{
    public abstract class SafeAreaContentPage : ContentPage
    {
        /// <summary>
        /// Because this is static, every page shares one inset value, captured once.
        /// </summary>
        private static readonly TaskCompletionSource<Thickness> SafeAreaTaskCompletionSource =
            new TaskCompletionSource<Thickness>();

        protected static Task<Thickness> GetSafeAreaAsync()
        {
            return SafeAreaTaskCompletionSource.Task;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SetResult throws if the task is already complete, so every appearance after the
            // first returns here.
            if (SafeAreaTaskCompletionSource.Task.IsCompleted) return;
            SafeAreaTaskCompletionSource.SetResult(On<iOS>().SafeAreaInsets());
        }
    }
    
    public abstract class BaseContentPage<T> : SafeAreaContentPage, IDestructible where T: BaseViewModel
    {
        private Thickness _safeArea;

        protected abstract void SetupView();

        protected abstract void SetupBindings();
        
        protected T ViewModel => (T)BindingContext;
        protected Thickness SafeArea
        {
            get => _safeArea;
            private set
            {
                if (_safeArea == value) return;
                _safeArea = value;
                OnPropertyChanged();
            }
        }
        protected int AdFrameSize => AdFrameSizeHelper.GetSmartBannerHeight();

        protected BaseContentPage()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            Initialize();
        }

        /// <summary>
        /// This is an async void method started from the constructor. The first page builds nothing
        /// until a page has appeared. Once the task is complete, the await continues synchronously,
        /// so later pages build inside their constructor. SafeArea is always set before SetupView,
        /// so constraint lambdas read real insets.
        /// </summary>
        private async void Initialize()
        {
             SafeArea = await GetSafeAreaAsync();
            SetupView();
            SetupBindings();
        }
        
        public virtual void Destroy()
        {
            if (BindingContext is IDestructible bc)
            {
                bc.Destroy();
            }

            BindingContext = null;
        }
    }
}
