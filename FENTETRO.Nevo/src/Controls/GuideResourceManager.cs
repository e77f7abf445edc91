/*
 * Keeps one shared cache of GuideResources per service ID and tracks which rooms use each service,
 * so that a service's resources are deleted once no room refers to it. Initialize rebuilds the
 * service-to-room map from the configuration's default location. When it is given a different
 * configuration object, it also frees all cached resources and subscribes to room changes.
 * GetTempGuideResources and UpdateGuideResources record room usage before handing out resources
 * through GetGuideResources, which creates cache entries on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.NevoCommon;

namespace FENTETRO.Nevo.Controls
{
    public class GuideResourceManager
    {
        /// <summary>
        /// Placeholder room ID that GetTempGuideResources adds to a service's room list, so the
        /// list is not empty before a real room is saved with that service.
        /// </summary>
        private const int TempResourceRoomId = 0;

        /// <summary>
        /// Created on first access to Instance and shared by all later callers.
        /// </summary>
        private static GuideResourceManager _instance = null;
        private Configuration _config;

        private GuideResourceManager()
        {
        }

        public static GuideResourceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GuideResourceManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// On room removal, takes the room's registration number out of every service list. Each
        /// list that becomes empty loses its mapping and has its cached resources deleted.
        /// Exceptions are only logged.
        /// </summary>
        private void DefaultLocation_RoomChanged(Configuration.ChangeType change, Room room)
        {
            if (change == Configuration.ChangeType.Removed && room != null)
            {
                try
                {
                    // ToList takes a snapshot because entries are removed from the dictionary
                    // inside the loop, and enumerating the live dictionary would throw on
                    // modification.
                    foreach (KeyValuePair<int, List<int>> pair in _RoomServiceMapping.ToList())
                    {
                        // Remove returns false when the room was not in the list, so services this
                        // room never used are left untouched.
                        if (pair.Value.Remove(room.RegistrationNumber) && pair.Value.Count == 0)
                        {
                            _RoomServiceMapping.Remove(pair.Key);
                            RemoveGuideResource(pair.Key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                }
            }
        }

        public bool ContainsService(int serviceId)
        {
            // Answers from the room mapping, not the resource cache.
            return _RoomServiceMapping != null && _RoomServiceMapping.ContainsKey(serviceId);
        }

        public void Reset()
        {
            FreeResources();
        }

        /// <summary>
        /// Room mappings survive this, so ContainsService still answers as before.
        /// </summary>
        public void FreeResources()
        {
            foreach (KeyValuePair<int, GuideResources> pair in _EPGResources)
            {
                pair.Value.DeleteResources();
            }
            _EPGResources.Clear();
        }

        /// <summary>
        /// Cached resources keyed by service ID.
        /// </summary>
        private Dictionary<int, GuideResources> _EPGResources = new Dictionary<int, GuideResources>();
        /// <summary>
        /// Service ID mapped to the registration numbers of the rooms using it.
        /// </summary>
        private Dictionary<int, List<int>> _RoomServiceMapping = new Dictionary<int, List<int>>();
        
        public GuideResources GetGuideResources(int serviceId)
        {
            GuideResources result = null;
            // Repeated calls with the same ID return the same instance until it is removed or
            // freed.
            if (!_EPGResources.TryGetValue(serviceId, out result))
            {
                result = new GuideResources(serviceId);
                _EPGResources.Add(serviceId, result);
            }
            return result;
        }

        /// <summary>
        /// The GuideResources returned sits under room ID = 0. 
        /// It is a temp one and needs to be retrived from DB again after the service ID has been committed into the room and persisted.
        /// </summary>
        public GuideResources GetTempGuideResources(int serviceId)
        {
            List<int> roomIds = null;
            if (!_RoomServiceMapping.TryGetValue(serviceId, out roomIds))
            {
                roomIds = new List<int>();
                _RoomServiceMapping.Add(serviceId, roomIds);
            }

            // Prevents the placeholder from being added twice when the same service is requested
            // repeatedly.
            if (!roomIds.Contains(TempResourceRoomId))
            {
                roomIds.Add(TempResourceRoomId);
            }

            return GetGuideResources(serviceId);
        }

        public void Initialize(Configuration config)
        {
            // With the same configuration instance, the cache and event subscription are kept and
            // only the room map is rebuilt.
            if(_config != config)
            {
                //we lose the GuideResource because the config changed (with new DB connection)
                _config = config;
                _config.DefaultLocation.RoomChanged += DefaultLocation_RoomChanged;

                FreeResources();
                _EPGResources = new Dictionary<int, GuideResources>();
            }
         
            // Rebuilt from scratch, which also discards earlier placeholder entries. Rooms without
            // guide settings, or with a service ID of 0 or below, are skipped. Example: rooms 3
            // and 5 on service 12 give {12: [3, 5]}.
            _RoomServiceMapping = new Dictionary<int, List<int>>();
            if (_config.DefaultLocation.Rooms != null)
            {                
                foreach (Room room in _config.DefaultLocation.Rooms)
                {
                    if (room.ChannelGuideSettings != null && room.ChannelGuideSettings.ServiceId > 0)
                    {
                        List<int> roomIds = null;
                        if (!_RoomServiceMapping.TryGetValue(room.ChannelGuideSettings.ServiceId, out roomIds))
                        {
                            roomIds = new List<int>();
                            _RoomServiceMapping.Add(room.ChannelGuideSettings.ServiceId, roomIds);
                        }

                        roomIds.Add(room.RegistrationNumber);
                    }
                }
            }
        }

        public void RemoveGuideResource(int serviceId)
        {
            GuideResources result = null;
            if (_EPGResources.TryGetValue(serviceId, out result))
            {
                result.DeleteResources();
                _EPGResources.Remove(serviceId);
            }
        }

        /// <summary>
        /// Example: with {7: [2], 9: [4]}, calling UpdateGuideResources(2, 9, 7) drops service 7
        /// and its resources, leaves {9: [4, 2]}, and returns the resources for 9. If both IDs are
        /// equal and the room was the only user, the resources are deleted and then recreated.
        /// </summary>
        public GuideResources UpdateGuideResources(int roomId, int newServiceId, int oldServiceId)
        {
            List<int> roomIds = null;
            if (_RoomServiceMapping.TryGetValue(oldServiceId, out roomIds))
            {
                roomIds.Remove(roomId);

                if (roomIds.Count == 0)
                {
                    _RoomServiceMapping.Remove(oldServiceId);
                    RemoveGuideResource(oldServiceId);
                }
            }

            if (!_RoomServiceMapping.TryGetValue(newServiceId, out roomIds))
            {
                roomIds = new List<int>();
                _RoomServiceMapping.Add(newServiceId, roomIds);
            }

            // Keeps a room from being listed twice under the same service.
            if (!roomIds.Contains(roomId))
            {
                roomIds.Add(roomId);
            }

            return GetGuideResources(newServiceId);
        }
    }
}
