using Prism.Ioc;
using Prism.Navigation;

namespace ZalvoTec.Services
{
    /// <summary>
    /// The navigation service that pages receive; App registers it under Prism's name.
    /// </summary>
    public class ExtendedPageNavigationService : PageNavigationService
    {
        public ExtendedPageNavigationService(IContainerProvider containerProvider)
            : base(containerProvider)
        {
        }
    }
}
