/*
 * Declares one method that returns a float pollution amount.
 */
namespace ItemSystem
{
    public interface IPollutingItem
    {
        float getPollution();
    }
}
