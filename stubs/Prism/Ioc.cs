// Stand-in for Prism's container abstractions (Prism.Ioc): the calls the app makes.
using System;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>Registers TTo for TFrom under the name; each resolve makes a new one.</summary>
        void Register<TFrom, TTo>(string name) where TTo : TFrom;

        /// <summary>Registers one shared instance of <paramref name="to"/> for <paramref name="from"/>.</summary>
        void RegisterSingleton(Type from, Type to);

        /// <summary>Registers the page under its class name and its view model for ViewModelLocator.</summary>
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        T Resolve<T>();

        object Resolve(Type type, string name);
    }
}
