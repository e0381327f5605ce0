/*
 * Stop is the zero value, so a default Direction means no movement.
 */
namespace ZalvoTec.Core.Enums
{
    public enum Direction { Stop, Left, Right, Up, Down }
}
