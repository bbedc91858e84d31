// Stand-in for the maker's LORVIVIO.Base.Configuration library (not in this repository): the
// tools and project folders, read from environment variables so that a run points them at
// folders on this machine.
using System;

namespace LORVIVIO.Base.Configuration
{
    public interface IProjectConfig
    {
        /// <summary>The project's root folder (LORVIVIO_PROJECT_ROOT).</summary>
        string Root { get; }

        /// <summary>The project's cache folder (LORVIVIO_PROJECT_CACHE).</summary>
        string Cache { get; }
    }

    public interface IConfig
    {
        /// <summary>The tools root (LORVIVIO_TOOLS_ROOT).</summary>
        string ToolsRoot { get; }

        /// <summary>The tools' binaries (LORVIVIO_TOOLS_BIN, else ToolsRoot\bin).</summary>
        string ToolsBin { get; }

        IProjectConfig Project { get; }
    }

    public static class ConfigFactory
    {
        public static IConfig CreateConfig()
        {
            return new Config();
        }

        private sealed class Config : IConfig, IProjectConfig
        {
            public string ToolsRoot { get { return Setting("LORVIVIO_TOOLS_ROOT", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/')); } }

            public string ToolsBin { get { return Setting("LORVIVIO_TOOLS_BIN", ToolsRoot + @"\bin"); } }

            public IProjectConfig Project { get { return this; } }

            public string Root { get { return Setting("LORVIVIO_PROJECT_ROOT", Environment.CurrentDirectory); } }

            public string Cache { get { return Setting("LORVIVIO_PROJECT_CACHE", System.IO.Path.GetTempPath().TrimEnd('\\', '/')); } }

            private static string Setting(string name, string defaultValue)
            {
                string value = Environment.GetEnvironmentVariable(name);
                return String.IsNullOrEmpty(value) ? defaultValue : value;
            }
        }
    }
}
