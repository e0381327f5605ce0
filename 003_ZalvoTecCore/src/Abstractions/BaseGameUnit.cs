using System;
using System.Drawing;
using Aether.Physics2D.Dynamics;
using ZalvoTec.Core.Abstractions.Interfaces;

namespace ZalvoTec.Core.Abstractions
{
    /// <summary>
    /// Base for all game objects. Each unit is itself a physics body and defaults to static.
    /// </summary>
    public abstract class BaseGameUnit : Body, IBaseGameUnit, IDisposable
    {
        public SizeF Size { get; }

        protected BaseGameUnit(SizeF size)
        {
            Size = size;
            BodyType = BodyType.Static;
        }

        public abstract void Dispose();
    }
}
