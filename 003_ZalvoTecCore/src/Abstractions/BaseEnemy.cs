/*
 * Defines the shared physics setup and death sequence for enemies. Each enemy is a circle with no
 * friction and full bounce, and its collision category depends on its body type. After every
 * physics step it checks whether its position still lies inside the field's clipped outline. If it
 * does not, it stops moving, raises Die and hands its removal from the world to Post.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using ZalvoTec.Core.Abstractions.Interfaces;
using ZalvoTec.Core.Utils;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseEnemy<TBodyType>
        : BaseGameUnit<TBodyType>, IMortalUnit<TBodyType>
        where TBodyType : IBodyTypeProvider, new()
    {
        protected readonly BaseGameField Field;
        /// <summary>
        /// Acts as a one-shot gate: 1 lets the containment check run. It stays 0 once the enemy is
        /// found outside, so the death sequence runs at most once.
        /// </summary>
        private int _enabled;

        protected BaseEnemy(BaseGameField field, SizeF size) : base(size)
        {
            _enabled = 1;
            Field = field;

            this.CreateCircle(Size.Width * 0.5f, 0.5f);
            SetFriction(0.0f);
            SetRestitution(1.0f);

            // Static enemies use the Stone category and hit everything. Dynamic ones use Specter
            // and hit everything except Specter, so moving enemies pass through one another.
            switch (BodyType)
            {
                case BodyType.Static:
                    SetCollisionCategories(Categories.Stone);
                    SetCollidesWith(Category.All);
                    break;
                case BodyType.Dynamic:
                    SetCollisionCategories(Categories.Specter);
                    SetCollidesWith(Category.All ^ Categories.Specter);
                    break;
            }

            OnCollision += EnemyOnCollision;
        }

        public override async void PostStep()
        {
            base.PostStep();

            if (Interlocked.Exchange(ref _enabled, 0) == 1)
            {
                if (!((ChainShape)Field.ClippedFixture.Shape).PointInPoly(Position))
                {
                    //That the enemy do not fly away after the cut
                    LinearVelocity = Vector2.Zero;
                    Enabled = false;
                    await DieAsync();
                    Post(() => World.Remove(this));
                }
                else
                {
                    Interlocked.Exchange(ref _enabled, 1);
                }
            }
        }

        public virtual Task DieAsync()
        {
            Die?.Invoke(this, System.EventArgs.Empty);
            return Task.CompletedTask;
        }

        #region Handlers

        private bool EnemyOnCollision(Fixture sender, Fixture other, Contact contact)
        {
            return true;
        }

        public event EventHandler Die;

        #endregion
    }
}
