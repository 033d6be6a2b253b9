// Stands in for Fusion's Photon settings (Fusion.Photon.Realtime) and its socket types (Fusion.Sockets): the region
// the next connection goes to, and the types the connect-failed callback names.
namespace Fusion.Photon.Realtime
{
    public class AppSettings
    {
        // Empty or null lets the runner pick the best region.
        public string FixedRegion;
    }

    public class PhotonAppSettings
    {
        public static PhotonAppSettings Instance { get; } = new PhotonAppSettings();

        public AppSettings AppSettings = new AppSettings();
    }
}

namespace Fusion.Sockets
{
    public struct NetAddress
    {
    }

    public enum NetConnectFailedReason
    {
        ServerRefused = 3,
    }
}
