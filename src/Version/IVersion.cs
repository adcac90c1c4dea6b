/*
 * Contract that exposes a single read-only version string.
 */
using System;

namespace NorreNex.Version
{
    public interface IVersion
    {
		string Version { get; }
	}
}
