/*
 * Lets Nini sections and keys be addressed by enum members, whose names become the section or key
 * strings.
 */
using Nini.Config;
using System;

namespace SingleFeeder
{
    internal static class NiniExtensions
    {
        public static IConfig GetConfig(this IniConfigSource source, Enum key, bool create = true)
        {
            string _       = key.ToString();
            var    config  = source.Configs[_];
                   // Without create, a missing section yields null.
                   if (config == null && create) return source.AddConfig(_);

            return config;
        }

        public static void Set(this IConfig config, Enum key, object value)
        {
            config.Set(key.ToString(), value);
        }
    }
}
