/*
 * Builds the entries of a level-selection menu from the configured levels and keeps them in step
 * with saved progress. Each entry starts open when it is level 1 or when the level before it has
 * progress, and it carries any stored result. The constructor subscribes to the progress service's
 * change event and Destroy unsubscribes, so Destroy has to run to release that subscription.
 */
using ZalvoTec.CustomEventArgs;
using ZalvoTec.Services.Abstractions.Interfaces;
using ZalvoTec.ViewModels.Base;
using ZalvoTec.ViewModels.Extra;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.ViewModels
{
    public class LevelListViewModel : BaseGameMenuViewModel
    {
        private readonly IGameProgressService _gameProgressService;

        public ObservableCollection<LevelViewModel> Levels { get; }

        public LevelListViewModel(INavigationService navigationService, 
            IGameEventsTrackingService eventsTrackingService,
            IGameConfiguratorService gameConfiguratorService,
            IGameProgressService gameProgressService) 
            : base(navigationService, eventsTrackingService)
        {
            Levels = new ObservableCollection<LevelViewModel>(gameConfiguratorService.Config.Levels.Select(
                    l => new LevelViewModel(navigationService, eventsTrackingService, l.Number){
                        Opened = l.Number == 1 || l.Number > 1 && gameProgressService.HasLevel(l.Number - 1),
                        Result = gameProgressService.TryGetResult(l.Number, out var r) ? r : default
                    }));

            _gameProgressService = gameProgressService;
            _gameProgressService.ProgressChanged += GameProgressServiceOnProgressChanged;
        }

        public override void Destroy()
        {
            base.Destroy();

            _gameProgressService.ProgressChanged -= GameProgressServiceOnProgressChanged;
        }

        private void GameProgressServiceOnProgressChanged(object sender, LevelProgressUpdateEventArgs e)
        {
            // Level numbers are used as 1-based list positions, so the config's levels must run 1,
            // 2, 3… in order: a result for level 3 lands at index 2, and index 3 (level 4) is
            // opened only when it exists.
            Levels[e.Level - 1].Result = e.Time;

            if (e.Level < Levels.Count)
            {
                Levels[e.Level].Opened = true;
            }
        }
    }
}
