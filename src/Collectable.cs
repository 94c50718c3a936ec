/*
 * Declares two operations that each receive the acting Player.
 */
namespace EverCrawl
{
    public interface Collectable
    {
        void collect(Player pl);
        void autoPick(Player pl);
    }
}
