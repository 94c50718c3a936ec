/*
 * Holds one attack's damage, critical flag and ailment with its count; by default the constructor
 * sets ailment to -1 and the count to 0.
 */
namespace EverCrawl
{
    public class CachedAttack
    {
        public int damage, ailment, ailmentCount;
        public bool critical;

        public CachedAttack(int damage, bool critical = false, int ailment = -1, int ailmentCount = 0)
        {
            this.damage = damage;
            this.critical = critical;
            this.ailment = ailment;
            this.ailmentCount = ailmentCount;
        }
    }
}
