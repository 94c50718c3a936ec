/*
 * Declares unlocking and relocking plus type, name, description and relative ID.
 */
namespace EverCrawl
{
    public interface Unlockable
    {
        void unlock();
        int getType();
        string getUnlockName();
        string getDescription();
        int getRelativeID();
        void relock();
    }
}
