/*
 * Billing errors. InAppBillingAlreadyOwnedException derives from InAppBillingException and has a
 * fixed message, so a catch of the base type, as in App.OnStart, also catches it.
 */
using System;

namespace MusicalBells.Services
{
    public class InAppBillingException : Exception
    {
        public InAppBillingException(string message) : base(message)
        {
        }

        public InAppBillingException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class InAppBillingAlreadyOwnedException : InAppBillingException
    {
        public InAppBillingAlreadyOwnedException() : base("Item already owned")
        {
        }
    }
}
