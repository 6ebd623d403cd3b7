// Stand-in for Nini.Config.IConfigSource: a source of configuration sections.
namespace Nini.Config
{
    public interface IConfigSource
    {
        ConfigCollection Configs { get; }

        IConfig AddConfig(string name);
        void Save();
    }
}
