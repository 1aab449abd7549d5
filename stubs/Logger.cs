// Stand-in for the maker's Bratevik.Logging library: hands on to log4net.
using log4net;
using log4net.Config;
using System;
using System.IO;

namespace Bratevik.Logging
{
    public static class Logger
    {
        private static readonly ILog Log = LogManager.GetLogger("Bratevik.WebApi");

        /// <summary>
        /// Configures log4net from the file, a path relative to the application's folder.
        /// </summary>
        public static void Init(string configPath)
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configPath)));
        }

        public static void Info(string message)
        {
            Log.Info(message);
        }

        public static void Error(string message)
        {
            Log.Error(message);
        }
    }
}
