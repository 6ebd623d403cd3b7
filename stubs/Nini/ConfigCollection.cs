// Stand-in for Nini.Config.ConfigCollection: the sections of an IniConfigSource, in file order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Nini.Config
{
    public class ConfigCollection : IEnumerable
    {
        private readonly List<IConfig> configs = new List<IConfig>();
        private readonly IConfigSource source;

        public ConfigCollection(IConfigSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// The first section of that name, or null.
        /// </summary>
        public IConfig this[string name]
        {
            get { return configs.FirstOrDefault(c => c.Name == name); }
        }

        public IConfig Add(string name)
        {
            return Add(new IniConfig(name, source));
        }

        public IConfig Add(IConfig config)
        {
            configs.Add(config);
            return config;
        }

        public void Remove(IConfig config)
        {
            configs.Remove(config);
        }

        public IEnumerator GetEnumerator()
        {
            return configs.GetEnumerator();
        }
    }
}
