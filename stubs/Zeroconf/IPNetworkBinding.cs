// Part of the replacement of the Zeroconf library: what a binding redirect does in an app's config.
// Makaretu.Dns.Multicast asks for System.Net.IPNetwork 2.1.2, which NuGet no longer serves; the newer one
// beside this assembly is loaded in its place.
using System;
using System.IO;
using System.Reflection;

namespace Zeroconf
{
    internal static class IPNetworkBinding
    {
        internal static void Install()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name).Name;
                var path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(IPNetworkBinding).Assembly.CodeBase).LocalPath), name + ".dll");
                return name == "System.Net.IPNetwork" && File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }
    }
}
