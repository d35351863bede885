/*
 * Process names known to the helpers, searched for by each member's ToString() text.
 */
namespace Connectors.StoreFront.Helpers
{
    public enum ProcessesEnum
    {
        Wfica32,
        Receiver
    }
}
