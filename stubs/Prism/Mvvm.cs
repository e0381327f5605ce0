// Stand-in for Prism's MVVM helpers (Prism.Mvvm): view model wiring and BindableBase.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>Set by PrismApplication: the view model for a view, or null when none is registered.</summary>
        internal static Func<BindableObject, object> ViewModelFactory { get; set; }

        /// <summary>
        /// When true, sets the view's BindingContext to the view model registered for its type
        /// (RegisterForNavigation), made with a navigation service bound to the view. A view
        /// without a registration keeps its BindingContext.
        /// </summary>
        public static void SetAutowireViewModel(BindableObject view, bool value)
        {
            if (value && ViewModelFactory?.Invoke(view) is object viewModel)
                view.BindingContext = viewModel;
        }
    }

    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets the field and raises PropertyChanged when the value differs.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}
