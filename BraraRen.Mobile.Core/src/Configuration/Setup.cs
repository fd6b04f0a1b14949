using System;
using Microsoft.Extensions.Configuration;
using Sentry;

namespace BraraRen.Mobile.Core.Configuration
{
    /// <summary>
    /// Builds the app's configuration in layers: the shared project's settings first, then the
    /// platform project's (its appsettings.json asset), so a platform value wins.
    /// </summary>
    public static class Setup
    {
        /// <summary>
        /// A new, empty builder on every read.
        /// </summary>
        public static ConfigurationBuilder Configuration => new();

        /// <summary>
        /// Adds the settings this assembly carries as an embedded appsettings.json, if it has one.
        /// </summary>
        public static ConfigurationBuilder ConfigureNetStandardProject(ConfigurationBuilder builder)
        {
            var assembly = typeof(Setup).Assembly;
            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith("appsettings.json", StringComparison.OrdinalIgnoreCase))
                {
                    builder.AddJsonStream(assembly.GetManifestResourceStream(name));
                }
            }

            return builder;
        }

        public static ConfigurationBuilder ConfigurePlatformProject(ConfigurationBuilder builder, Action<ConfigurationBuilder> configurePlatform)
        {
            configurePlatform(builder);
            return builder;
        }

        /// <summary>
        /// Error reporting stays off while Sentry:Dsn is blank.
        /// </summary>
        public static void InitSentry(IConfiguration configuration)
        {
            var dsn = configuration["Sentry:Dsn"];
            if (string.IsNullOrWhiteSpace(dsn))
            {
                return;
            }

            SentrySdk.Init(options =>
            {
                options.Dsn = dsn;
                options.Environment = configuration["App:Environment"];
            });
        }
    }
}
