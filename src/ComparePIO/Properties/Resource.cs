/*
 * Holds the fixed description text for the compare-PIO activity.
 */
namespace ComparePIO.Properties
{
    internal static class Resource
    {
        internal const string DescriptionText = "Compares the masked PIO ports with a value and follows the true or false line.";
    }
}
