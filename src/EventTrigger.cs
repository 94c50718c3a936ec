/*
 * Declares readiness and completion checks plus operations to run and reset.
 */
namespace EverCrawl
{
    public interface EventTrigger
    {
        bool ready();
        bool done();
        void doEvent();
        void reset();
    }
}
