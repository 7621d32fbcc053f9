// The tests share one in-memory store and one config file.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Logger.Tests
{
    using System;
    using System.Configuration;

    using Xunit;

    public class LoggerConfigTests
    {
        /// <summary>
        /// The connectionString value contains its own equals sign (w=1), and the first test
        /// expects it to come back whole.
        /// </summary>
        private const string Valid = "dbtype=mongodb;connectionString=mongodb://localhost/?w=1;database=logger;collection=logs;application=Logger";

        [Fact]
        public void ValueHoldingEqualsSignStaysWhole()
        {
            WithLoggerConfig(Valid, () =>
                Assert.Equal("mongodb://localhost/?w=1", new MongoDbLogger().GetParameters()["connectionString"]));
        }

        /// <summary>
        /// The cases are, in order: the setting removed, a dbtype other than mongodb, and the
        /// application key missing. Each message is compared exactly.
        /// </summary>
        [Theory]
        [InlineData(null, "Can't read LoggerConfig section in configuration file")]
        [InlineData("dbtype=sql;connectionString=c;database=d;collection=c;application=a", "The configuration does not apply to mongodb. The parameter dbtypy isn't right!")]
        [InlineData("dbtype=mongodb;connectionString=c;database=d;collection=c", "The configuration file is not correct!")]
        public void WrongLoggerConfigThrows(string value, string message)
        {
            // Assert.Throws<Exception> passes only for exactly that type, so a derived exception
            // type would fail these cases.
            WithLoggerConfig(value, () => Assert.Equal(message, Assert.Throws<Exception>(() => new MongoDbStatistic()).Message));
        }

        /// <summary>
        /// Sets LoggerConfig (removes it when value is null), runs the action and puts it back.
        /// </summary>
        private static void WithLoggerConfig(string value, Action action)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The config file must already hold LoggerConfig, whose value is kept here so it can
            // be restored.
            var original = config.AppSettings.Settings["LoggerConfig"].Value;

            Save(config, value);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally keeps the shared file correct for later tests even when the
                // assertion throws.
                Save(config, original);
            }
        }

        private static void Save(Configuration config, string value)
        {
            // Removing first means a null value leaves the key absent, and a non-null value
            // replaces the old one.
            config.AppSettings.Settings.Remove("LoggerConfig");
            if (value != null)
            {
                config.AppSettings.Settings.Add("LoggerConfig", value);
            }

            config.Save();
            // Without the refresh, ConfigurationManager keeps the cached appSettings, and the next
            // logger would see the old value.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
