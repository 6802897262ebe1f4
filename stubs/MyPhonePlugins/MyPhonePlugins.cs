// Stand-in for the phone client's plug-in API (MyPhonePlugins), which can't be had here: the
// members the plug-ins call, and one plain phone that a host example or a test drives by hand.
using System;
using System.Collections.Generic;

namespace MyPhonePlugins
{
    /// <summary>
    /// Marks a class that the phone client searches for a plug-in loader.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CRMPluginLoaderAttribute : Attribute { }

    /// <summary>
    /// Marks the static method that the phone client calls with its call handler.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CRMPluginInitializerAttribute : Attribute { }

    public enum MyPhoneStatus { LoggedIn, LoggedOut }

    public enum CallState { Ringing, Dialing, Connected, Ended }

    public class CallStatus
    {
        public int CallID { get; set; }
        public CallState State { get; set; }
        public string OtherPartyNumber { get; set; }
        public bool Incoming { get; set; }
    }

    public delegate void CallInfoHandler(object sender, CallStatus callInfo);
    public delegate void MyPhoneStatusHandler(object sender, MyPhoneStatus status);

    public interface IMyPhoneCallHandler
    {
        event CallInfoHandler OnCallStatusChanged;
        event MyPhoneStatusHandler OnMyPhoneStatusChanged;
        CallStatus MakeCall(string destination);
    }

    /// <summary>
    /// A plain phone: each step of a call raises OnCallStatusChanged with the call's status, a change
    /// of the phone's own status raises OnMyPhoneStatusChanged, and each is written to the console.
    /// </summary>
    public class MyPhone : IMyPhoneCallHandler
    {
        private readonly Dictionary<int, CallStatus> calls = new Dictionary<int, CallStatus>();
        private int lastCallId;

        public event CallInfoHandler OnCallStatusChanged;
        public event MyPhoneStatusHandler OnMyPhoneStatusChanged;

        /// <summary>
        /// An incoming call from the given number starts ringing.
        /// </summary>
        /// <returns>The call's id.</returns>
        public int Ring(string number)
        {
            return startCall(number, true, CallState.Ringing).CallID;
        }

        public CallStatus MakeCall(string destination)
        {
            return startCall(destination, false, CallState.Dialing);
        }

        public void Answer(int callId)
        {
            changeState(calls[callId], CallState.Connected);
        }

        public void HangUp(int callId)
        {
            CallStatus call = calls[callId];
            calls.Remove(callId);
            changeState(call, CallState.Ended);
        }

        /// <summary>
        /// The phone's own status changes, as when its user logs out.
        /// </summary>
        public void SetStatus(MyPhoneStatus status)
        {
            Console.WriteLine("Phone: status " + status);
            OnMyPhoneStatusChanged?.Invoke(this, status);
        }

        private CallStatus startCall(string number, bool incoming, CallState state)
        {
            CallStatus call = new CallStatus { CallID = ++lastCallId, OtherPartyNumber = number, Incoming = incoming };
            calls.Add(call.CallID, call);
            changeState(call, state);
            return call;
        }

        private void changeState(CallStatus call, CallState state)
        {
            call.State = state;
            Console.WriteLine("Phone: call " + call.CallID + " " + (call.Incoming ? "from " : "to ") + call.OtherPartyNumber + " " + state);
            OnCallStatusChanged?.Invoke(this, call);
        }
    }
}
