using System;
using System.Collections.Generic;
using MyPhonePlugins;

namespace CRMPluginUtils
{
    /// <summary>
    /// Base of the phone plug-ins: follows the phone's calls and hands them to the CRM.
    /// </summary>
    public abstract class AbsCallNotifier
    {
        /// <summary>
        /// What is known of a call that has not ended yet.
        /// </summary>
        private class CallRecord
        {
            public string Number;
            public bool Incoming;
            public bool Answered;
            public DateTime Start;
        }

        private string logFileName;
        private IMyPhoneCallHandler callHandler;
        private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");
        private Dictionary<int, CallRecord> calls = new Dictionary<int, CallRecord>();

        /// <summary>
        /// Initializes a new instance of the AbsCallNotifier class.
        /// </summary>
        /// <param name="logFileName">The plug-in's log file in ApplicationData.</param>
        /// <param name="callHandler">The object which encapsulates the methods used to interact with the phone client.</param>
        protected AbsCallNotifier(string logFileName, IMyPhoneCallHandler callHandler)
        {
            this.logFileName = logFileName;
            this.callHandler = callHandler;
        }

        /// <summary>
        /// Shows the caller's record in the CRM.
        /// </summary>
        protected abstract ContactInfo onShowContact(string contactNumber, bool createIfNotFound);

        /// <summary>
        /// Stores a call that has ended in the CRM.
        /// </summary>
        protected abstract void onStoreCallInformation(CallInformation callInformation);

        /// <summary>
        /// Dials the contact's number.
        /// </summary>
        public CallStatus MakeCall(ContactInfo contactInfo)
        {
            return doMakeCall(callHandler, contactInfo.ContactNumber);
        }

        /// <summary>
        /// Dials a number through the phone client.
        /// </summary>
        protected virtual CallStatus doMakeCall(IMyPhoneCallHandler callHandler, string destination)
        {
            return callHandler.MakeCall(destination);
        }

        /// <summary>
        /// Follows each call by its id: the first status of an incoming call shows the caller, and
        /// the end of a call stores it. Errors are logged and never reach the phone client.
        /// </summary>
        protected void onCallStatusChanged(object sender, CallStatus callInfo)
        {
            CallRecord call;
            bool isNew;
            lock (calls)
            {
                isNew = !calls.TryGetValue(callInfo.CallID, out call);
                if (isNew)
                {
                    call = new CallRecord { Number = callInfo.OtherPartyNumber, Incoming = callInfo.Incoming, Start = DateTime.Now };
                    calls.Add(callInfo.CallID, call);
                }
                if (callInfo.State == CallState.Connected)
                    call.Answered = true;
                else if (callInfo.State == CallState.Ended)
                    calls.Remove(callInfo.CallID);
            }

            try
            {
                if (isNew && call.Incoming)
                {
                    onShowContact(call.Number, configurationManager.GetValue("General", "CreateContactIfNotFound", "False") == "True");
                }
                if (callInfo.State == CallState.Ended)
                {
                    CallTypes callType = !call.Incoming ? CallTypes.Outgoing : (call.Answered ? CallTypes.Incoming : CallTypes.MissedCall);
                    onStoreCallInformation(new CallInformation(call.Number, callType, call.Start, DateTime.Now));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Environment.SpecialFolder.ApplicationData, logFileName, "Error handling call " + callInfo.CallID + ": " + ErrorHelper.GetErrorDescription(ex));
            }
        }

        /// <summary>
        /// Logs the phone client's status.
        /// </summary>
        protected void onMyPhoneStatusChanged(object sender, MyPhoneStatus status)
        {
            LogHelper.Log(Environment.SpecialFolder.ApplicationData, logFileName, "Phone status changed: " + status);
        }
    }
}
