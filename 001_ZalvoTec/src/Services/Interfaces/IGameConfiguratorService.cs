using System.Collections.Generic;
using ZalvoTec.Core.Skia.Models;

namespace ZalvoTec.Services.Interfaces
{
    /// <summary>
    /// The game configuration, in field units, and its conversion to engine units.
    /// </summary>
    public interface IGameConfiguratorService
    {
        SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> Config { get; set; }

        /// <summary>
        /// The configuration with the field, unit size and each level's enemy positions and
        /// velocities in engine units, for a field drawn at the given rectangle of the canvas.
        /// </summary>
        SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> ToEngineUnits(float x, float y, float width, float height);
    }
}
