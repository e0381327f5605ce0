/*
 * Runs a physics game loop in which a 60 Hz timer steps a gravity-free world and then lets each
 * game unit run its post-step logic. ResetAsync builds or resets the field and hamster and clears
 * enemies, and LoadLevelAsync adds a level's enemies and counts them. Run, Start, Pause and Stop
 * move a flag status that the loop and the event handlers read. The game is won when the cut share
 * of the field reaches 0.8 or the enemy count falls to zero, and lost when the hamster collides
 * while started. Each outcome pauses the game and raises StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Abstractions.Interfaces;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.EventArgs;
using ZalvoTec.Core.Models;
using ZalvoTec.Core.Utils;
using static ZalvoTec.Core.Utils.BodyTypeProviders;
using ZalvoTec.GameCore.EventArgs;

namespace ZalvoTec.Core
{
    public abstract class Game<TGameField, THamster, TLevel, TEnemyConfig>
        : IDisposable
        where TGameField : BaseGameField
        where THamster : BaseHamster
        where TLevel : Level<IEnumerable<TEnemyConfig>>
        where TEnemyConfig : EnemyConfig
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Fires about every 16.7 ms (1000/60) and keeps firing until stopped; its Elapsed handler
        /// is OnStep.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer(1000f / 60f) { AutoReset = true };

        /// <summary>
        ///     The world that the game takes
        /// </summary>
        public nkast.Aether.Physics2D.Dynamics.World World { get; }

        public GameTimer Timer { get; }
        public GameParameters GameParameter { get; private set; }

        /// <summary>
        ///     The level field that the player controls
        /// </summary>
        public TGameField Field { get; protected set; }

        /// <summary>
        ///     The player
        /// </summary>
        public THamster Hamster { get; protected set; }

        public bool CanRestore { get; private set; }

        public GameStatus Status { get; private set; }

        public event EventHandler<GameStatusChangedEventArgs> StatusChanged;

        public event EventHandler EnemyDied;

        private EventHandler Render;

        /// <summary>
        /// Last position where the hamster stood still; (-1, -1) marks that none has been saved
        /// yet.
        /// </summary>
        private Vector2 _savedHamster = new Vector2(-1F, -1F);
        /// <summary>
        /// Set to 1 while a tick is running, so a tick that arrives meanwhile skips the physics
        /// step.
        /// </summary>
        private int _locked;
        /// <summary>
        /// Counted up in LoadLevelAsync and down on each enemy removal; reaching zero while started
        /// means a win.
        /// </summary>
        private int _enemiesCount;
        protected SolverIterations Settings;

        /// <summary>
        ///     Creates the new game
        /// </summary>
        protected Game()
        {
            // The world has zero gravity, and BodyRemoved is hooked in so every removal passes
            // through the enemy bookkeeping.
            World = new nkast.Aether.Physics2D.Dynamics.World(Vector2.Zero)
            {
                BodyRemoved = BodyRemoved
            };
            Timer = new GameTimer();
            Settings = new SolverIterations() {VelocityIterations = 8, PositionIterations = 4};
            _timer.Elapsed += OnStep;
        }

        protected abstract Task<TGameField> CreateFieldAsync(GameParameters @params);

        protected abstract Task<THamster> CreateHamsterAsync(GameParameters @params);

        protected abstract Task<IEnumerable<BaseEnemy<T>>> CreateEnemiesAsync<T>(
            IEnumerable<TEnemyConfig> configs)
            where T : IBodyTypeProvider, new();

        /// <summary>
        ///     Used for resource clearance
        /// </summary>
        public virtual void Dispose()
        {
            Timer.Dispose();
            _timer.Dispose();
        }

        /// <summary>
        /// Run must come first, because Start and Pause only act while the status has the Looping
        /// flag.
        /// </summary>
        public void Run()
        {
            OnStatusChanged(GameStatus.Looping);
            Task.Run(() => _timer.Start());
        }

        public void Stop()
        {
            OnStatusChanged(GameStatus.Undefined);
            _timer.Stop();
        }

        public void Start()
        {
            if (Status.HasFlag(GameStatus.Looping))
            {
                OnStatusChanged(GameStatus.Started | GameStatus.Looping);
                Timer.Start();
            }
        }

        public void Pause()
        {
            if (Status.HasFlag(GameStatus.Looping))
            {
                OnStatusChanged(GameStatus.Paused | GameStatus.Looping);
                Timer.Pause();
            }
        }

        public virtual Task ResetLastClipAsync()
        {
            // Only restores while paused and after a still position has been recorded.
            if (!Status.HasFlag(GameStatus.Paused) || _savedHamster == new Vector2(-1F, -1F))
                return Task.CompletedTask;

            Hamster.Reset();
            Hamster.Position = _savedHamster;
            Hamster.PostStep();
            CanRestore = false;
            return Task.CompletedTask;
        }

        public virtual async Task ResetAsync(GameParameters @params)
        {
            Pause();
            Timer.Reset();
            GameParameter = @params;

            // clear all dynamic and static enemies
            World.BodyList.Where(b => b is BaseEnemy<Static> || b is BaseEnemy<Dynamic>)
                .ToList()
                .ForEach(e => World.Remove(e));

            // create new field
            if (Field is null)
            {
                Field = await CreateFieldAsync(@params);
                Field.Clipped += FieldOnClipped;
                World.Add(Field);
            }
            else
            {
                Field.Reset();
            }

            // create new hamster
            if (Hamster is null)
            {
                Hamster = await CreateHamsterAsync(@params);
                Hamster.Collided += HamsterCollidedEnemy;
                World.Add(Hamster);
                World.Add(Hamster.PathBody);
            }
            else
            {
                Hamster.Reset();
                Hamster.Position = new Vector2(@params.X, @params.Y);
                Hamster.PostStep();
            }

            CanRestore = true;
            // After Pause the status is Paused | Looping, so OnStatusChanged does not filter out
            // this transition.
            OnStatusChanged(GameStatus.Reseted | GameStatus.Looping);
        }

        public virtual async Task LoadLevelAsync(TLevel level)
        {
            // Enemies with zero velocity become static bodies and all others become dynamic; both
            // sets are created concurrently. For example, three still configs and two moving ones
            // give three static and two dynamic enemies, and a count of five.
            var staticEnemiesCreation = CreateEnemiesAsync<Static>(
                level.Enemies.Where(e => e.Velocity == Vector2.Zero));
            var dynamicEnemiesCreation = CreateEnemiesAsync<Dynamic>(
                level.Enemies.Where(e => e.Velocity != Vector2.Zero));

            await Task.WhenAll(staticEnemiesCreation, dynamicEnemiesCreation);

            var enemies = staticEnemiesCreation.Result.Concat<IMortalUnit<IBodyTypeProvider>>(
                dynamicEnemiesCreation.Result.OfType<IMortalUnit<IBodyTypeProvider>>());

            _enemiesCount = 0;
            foreach (var enemy in enemies)
            {
                World.Add((Body)enemy);
                enemy.Die += OnEnemyDie;
                _enemiesCount++;
            }
        }

        /// <summary>
        /// Every removed enemy, not the hamster or another body, decrements the counter while
        /// started.
        /// </summary>
        protected virtual async void BodyRemoved(World sender, Body body)
        {
            // Detaches the Die handler and disposes the unit whenever a mortal unit leaves the
            // world, whatever the status.
            if (body is IMortalUnit<IBodyTypeProvider> b)
            {
                b.Die -= OnEnemyDie;
                if (b is IDisposable d)
                {
                    d.Dispose();
                }
            }

            // WinAsync removes bodies after Pause has replaced the status with Paused | Looping.
            // That status lacks Started, so those removals neither decrement the counter nor start
            // a second win.
            if (body is IMortalUnit<IBodyTypeProvider> && body != Hamster
                && Status.HasFlag(GameStatus.Started)
                && Interlocked.Decrement(ref _enemiesCount) == 0)
            {
                Pause();
                await WinAsync();
                OnStatusChanged(Status | GameStatus.Won | GameStatus.EnemiesKilled);
            }
        }

        private async void FieldOnClipped(object sender, FieldCutEventArgs e)
        {
            // A cut share of 0.8 or more wins; 0.75 does not.
            if (Status.HasFlag(GameStatus.Started)
                && e.CutRegionAmount >= 0.8f)
            {
                Pause();
                await WinAsync();
                OnStatusChanged(Status | GameStatus.Won | GameStatus.FieldCut);
            }
        }

        private void HamsterCollidedEnemy(object sender, IBaseGameUnit e)
        {
            if (Status.HasFlag(GameStatus.Started))
            {
                Pause();
                OnStatusChanged(Status | GameStatus.Lost);
            }
        }

        private void OnStatusChanged(GameStatus status)
        {
            lock (_lock)
            {
                // Drops a repeated status, and drops a plain pause once any paused status is set.
                // For example, after a win the status is Paused | Looping | Won | FieldCut. A
                // later Pause asks for Paused | Looping, which is ignored, so the Won flag stays.
                if (Status == status
                    || (Status.HasFlag(GameStatus.Paused)
                        && status == (GameStatus.Paused | GameStatus.Looping)))
                    return;

                Status = status;
                StatusChanged?.Invoke(this,
                    new GameStatusChangedEventArgs(status));
            }
        }

        private void OnEnemyDie(object sender, System.EventArgs e)
        {
            EnemyDied?.Invoke(sender, e);
        }

        private async Task WinAsync()
        {
            // Live enemies are copied to a list first, because each removal changes
            // World.BodyList. Each one is told to die and then removed. The field then completes
            // and a 1.5 s delay passes; callers set the Won status only after this returns.
            if (_enemiesCount > 0)
            {
                var liveEnemies = World.BodyList.OfType<IMortalUnit<IBodyTypeProvider>>().Where(x => x != Hamster);
                var enemiesToDelete = new List<IMortalUnit<IBodyTypeProvider>>();

                foreach (var enemy in liveEnemies)
                {
                    enemiesToDelete.Add(enemy);
                }

                foreach (var enemyToDelete in enemiesToDelete)
                {
                    await enemyToDelete.DieAsync();
                    World.Remove((Body)enemyToDelete);
                }
            }

            await Field.CompleteAsync();

            await Task.Delay(1500);
        }

        private void OnStep(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old value: 0 means no tick is running, so this one steps.
            // Otherwise the whole step is skipped, but Render is still raised.
            if (Interlocked.Exchange(ref _locked, 1) == 0)
            {
                if (Status.HasFlag(GameStatus.Started))
                {
                    if (!World.IsLocked)
                        Step(TimeSpan.FromMilliseconds(1000f / 60));

                    // A still hamster's position is saved each tick as the restore point for
                    // ResetLastClipAsync.
                    if (Hamster.LinearVelocity == Vector2.Zero)
                        _savedHamster = Hamster.Position;
                }

                Interlocked.Exchange(ref _locked, 0);
            }

            Render?.Invoke(this, System.EventArgs.Empty);
        }

        private void Step(TimeSpan dt)
        {
            // Steps by 1/60 s with 8 velocity and 4 position solver iterations. It then runs
            // PostStep on a snapshot array, since PostStep can lead to bodies being removed.
            World.Step(dt, ref Settings);
            foreach (var body in World.BodyList.OfType<IBaseGameUnit<IBodyTypeProvider>>().ToArray())
            {
                body.PostStep();
            }
        }
    }
}
