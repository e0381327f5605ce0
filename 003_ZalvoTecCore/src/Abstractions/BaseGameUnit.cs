/*
 * Root of every game unit: a physics body that records a size, starts static, and offers helpers
 * that apply one filter or material value to each fixture it currently has.
 */
using System;
using System.Drawing;
using nkast.Aether.Physics2D.Dynamics;
using ZalvoTec.Core.Abstractions.Interfaces;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseGameUnit : Body, IBaseGameUnit, IDisposable
    {
        public SizeF Size { get; }

        protected BaseGameUnit(SizeF size)
        {
            Size = size;
            // Units built through the generic base overwrite this with their provider's type.
            BodyType = BodyType.Static;
        }

        public abstract void Dispose();

        // The engine keeps these values on each fixture; each call sets it on every fixture of
        // the body.
        protected void SetFriction(float friction)
        {
            foreach (var fixture in FixtureList) fixture.Friction = friction;
        }

        protected void SetRestitution(float restitution)
        {
            foreach (var fixture in FixtureList) fixture.Restitution = restitution;
        }

        /// <summary>
        /// Fixtures created after a call keep their own values, so these helpers must run after the
        /// fixtures they target exist.
        /// </summary>
        protected void SetCollisionCategories(Category categories)
        {
            foreach (var fixture in FixtureList) fixture.CollisionCategories = categories;
        }

        protected void SetCollidesWith(Category categories)
        {
            foreach (var fixture in FixtureList) fixture.CollidesWith = categories;
        }
    }
}
