// Part of LocalServers: what Program needs of each stand-in server.
using System;

namespace LocalServers
{
    public interface ILocalServer : IDisposable
    {
        string Name { get; }
        /// <summary>Where it serves, as the app's settings name it.</summary>
        string Address { get; }
        void Start();
    }
}
