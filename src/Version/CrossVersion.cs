/*
 * Gives one shared IVersion, created from VersionImplementation the first time Current is read.
 * With PublicationOnly, threads racing on first use may each run the factory, but all of them
 * receive the first stored instance. A factory exception is not cached, so the next read tries
 * again.
 */
using System;
using NorreNex.Droid.Version;

namespace NorreNex.Version
{
    /// <summary>
    /// Cross platform Version implemenations
    /// </summary>
    public class CrossVersion
    {
        private static readonly Lazy<IVersion> Implementation = new Lazy<IVersion>(() => new VersionImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Current version implementation to use
        /// </summary>
        public static IVersion Current
        {
            get
            {
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw new NotImplementedException("Don't use CrossVersion from your PCL without first installing the NuGet package in your main project.");
                }
                return ret;
            }
        }
    }
}
