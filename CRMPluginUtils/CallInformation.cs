/*
 * Carries a finished call from the call notifier to the CRM's store; the constructor sets every
 * value, and the private setters keep them fixed afterwards.
 */
using System;

namespace CRMPluginUtils
{
    /// <summary>
    /// MissedCall marks an incoming call that never reached Connected.
    /// </summary>
    public enum CallTypes { Incoming, Outgoing, MissedCall }

    /// <summary>
    /// A call that has ended, as the plug-ins store it.
    /// </summary>
    [Serializable]
    public class CallInformation
    {
        public CallInformation(string contactNumber, CallTypes callType, DateTime start, DateTime end)
        {
            ContactNumber = contactNumber;
            CallType = callType;
            Start = start;
            End = end;
        }

        public string ContactNumber { get; private set; }
        public CallTypes CallType { get; private set; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
    }
}
