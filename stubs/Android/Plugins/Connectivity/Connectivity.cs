// Replacement for the Plugin.Connectivity package: IsConnected and ConnectivityChanged report the device's network
// state, which the device sets through DeviceNetwork.SetConnected (connected at start).
using System;
using Android.App;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current => DeviceNetwork.Connectivity;
    }

    /// <summary>Stand-in plumbing: the device's network (Android's connectivity service).</summary>
    public static class DeviceNetwork
    {
        internal static readonly ConnectivityImplementation Connectivity = new ConnectivityImplementation();

        /// <summary>Changes the network state; on a change ConnectivityChanged is raised on the main thread, as Android's broadcast is.</summary>
        public static void SetConnected(bool connected)
        {
            Connectivity.Set(connected);
        }
    }

    internal sealed class ConnectivityImplementation : IConnectivity
    {
        volatile bool connected = true;

        public bool IsConnected => connected;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        internal void Set(bool value)
        {
            if (connected == value)
                return;
            connected = value;
            ActivityThread.RunOnMain(() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value }));
        }
    }
}
