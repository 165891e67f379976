/*
 * A registry of shell services keyed by name. The shell adds its event broker and cache here, and
 * disposing the registry disposes every service and empties it.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelteRix
{
    public class Services
    {
        private Dictionary<string, IShellService> _Services;

        public Services()
        {
            _Services = new Dictionary<string, IShellService>();
        }

        /// <summary>
        /// Disposes each service and then clears the registry, so Exists returns false for every
        /// name afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (IShellService Service in _Services.Values)
            {
                Service.Dispose();
            }
            _Services.Clear();
        }

        public int Count
        {
            get { return _Services.Count; }
        }

        public bool Exists(string serviceName)
        {
            return _Services.ContainsKey(serviceName);
        }

        public IShellService this[string serviceName]
        {
            get { return _Services[serviceName]; }
        }

        public IEnumerator<IShellService> GetEnumerator()
        {
            return _Services.Values.GetEnumerator();
        }

        /// <summary>
        /// A name already registered makes the dictionary throw ArgumentException.
        /// </summary>
        public void Add(IShellService service, string serviceName)
        {
            _Services.Add(serviceName, service);
        }

        /// <summary>
        /// For reference types default is null, so a new instance is built. For value types the
        /// default value is used, which for a struct equals new().
        /// </summary>
        public void AddNew<serviceType>(string serviceName) where serviceType : IShellService, new()
        {
            serviceType NewService;
            if (default(serviceType) == null)
            {
                NewService = new serviceType();
            }
            else
            {
                NewService = default(serviceType);
            }
            this.Add(NewService, serviceName);
        }
    }
}
