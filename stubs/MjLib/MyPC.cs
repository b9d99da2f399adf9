// Stand-in for the maker's MjLib MyPC: the real one asks an outside service for the external IP; this one returns the machine's first non-loopback IPv4 address.
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MjLib
{
    public static class MyPC
    {
        //---------------------------------------------------------------------
        public static string GetExternalIPAddress()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up) continue;
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;

                    foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address))
                        {
                            return ua.Address.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
