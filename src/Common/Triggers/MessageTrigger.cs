/*
 * Binds an interaction trigger to the event named Raised, which InformationMessenger exposes.
 */
using System.Windows.Interactivity;

namespace GartaVia.Common.Triggers
{
    class MessageTrigger : EventTrigger
    {
        protected override string GetEventName()
        {
            return "Raised";
        }
    }
}
