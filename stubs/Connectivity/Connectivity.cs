// Stand-in for Xam.Plugin.Connectivity, which NuGet does not serve: IsConnected reads the device's network.
using Stubs;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Device.Current.Network;
    }
}
