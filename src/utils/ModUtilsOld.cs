using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using utils;

namespace utils
{
    public class ModUtilsOld
    {
        /// <summary>
        /// Shared across all callers, mapping each registered file name to its active JSON: either
        /// the parsed user config or, when none exists, the template.
        /// </summary>
        private static Dictionary<string, JToken> modConfigs = new Dictionary<string, JToken>();

        [Serializable]
        public class ConfigLoadException : Exception
        {
            public ConfigLoadException()
            {
            }

            public ConfigLoadException(string message) : base(message)
            {
            }

            public ConfigLoadException(string message, Exception inner) : base(message, inner)
            {
            }

            protected ConfigLoadException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }

        public static bool addConfigFile(string fileName, JToken template)
        {
            // A name is loaded once; later calls return false without touching disk, so a changed
            // template won't be written or reloaded.
            if (modConfigs.ContainsKey(fileName))
            {
                return false;
            }

            string templatePath = $"./Configs/{fileName}.mod.template";
            string configPath = $"./Configs/{fileName}.mod";
            // The template file is rewritten on every first registration, even when a user config
            // already exists.
            File.WriteAllText(templatePath, template.ToString());
            if (!File.Exists(configPath))
            {
                // With no user config on disk, the in-memory template becomes the config.
                modConfigs.Add(fileName, template);
                return true;
            }
            JToken config;
            using (StreamReader reader = File.OpenText(configPath))
            {
                // If parsing throws, no entry is added, so a later call for the same name tries
                // again.
                config = JToken.ReadFrom(new JsonTextReader(reader));
            }
            modConfigs.Add(fileName, config);
            return true;
        }

        public static JToken getConfigFile(string fileName)
        {
            // Returns null, rather than throwing, for names never registered.
            if (!modConfigs.ContainsKey(fileName))
            {
                return null;
            }

            return modConfigs[fileName];
        }
    }
}
