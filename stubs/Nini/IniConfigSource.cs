// Stand-in for Nini.Config.IniConfigSource: reads an INI file into sections and writes it back.
using System.IO;
using System.Linq;
using System.Text;

namespace Nini.Config
{
    /// <summary>
    /// Lines "[Section]" open a section, "key = value" lines fill it; lines starting with ';' or '#'
    /// and lines before the first section are skipped. Save writes every section back to the file
    /// it was read from (comments are not kept).
    /// </summary>
    public class IniConfigSource : IConfigSource
    {
        private readonly string path;

        public IniConfigSource(string path)
        {
            this.path = path;
            Configs = new ConfigCollection(this);
            IConfig section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    section = Configs.Add(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section == null)
                    continue;
                if (eq < 0)
                    section.Set(line, string.Empty);
                else
                    section.Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }

        public ConfigCollection Configs { get; }

        public IConfig AddConfig(string name)
        {
            return Configs.Add(name);
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (IConfig config in Configs.OfType<IConfig>())
            {
                text.Append('[').Append(config.Name).Append(']').AppendLine();
                foreach (string key in config.GetKeys())
                    text.Append(key).Append(" = ").Append(config.GetString(key)).AppendLine();
                text.AppendLine();
            }
            File.WriteAllText(path, text.ToString());
        }
    }
}
