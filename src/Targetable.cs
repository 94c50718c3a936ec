/*
 * Declares one method returning a Rectangle as the target position.
 */
using Microsoft.Xna.Framework;

namespace EverCrawl
{
    public interface Targetable
    {
        Rectangle getTargetPosition();
    }
}
