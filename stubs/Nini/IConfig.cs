// Stand-in for Nini.Config.IConfig: one section of an INI file.
namespace Nini.Config
{
    /// <summary>
    /// Declares fewer members than Nini's IConfig.
    /// </summary>
    public interface IConfig
    {
        string Name { get; }

        string GetString(string key);
        string GetString(string key, string defaultValue);
        int GetInt(string key);
        int GetInt(string key, int defaultValue);
        bool GetBoolean(string key);
        bool GetBoolean(string key, bool defaultValue);
        string[] GetKeys();
        void Set(string key, object value);
        void Remove(string key);
    }
}
