/*
 * Holds the build settings that JsonUtility reads from the buildConfig text resource: version
 * string, build number and integer market type.
 */
using System;
using UnityEngine;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;

namespace net.fendenor.gaminglib.build
{
    [Serializable]
    public class BuildModel
    {
        public const string ResourceName = "buildConfig";
        public string BuildVersion;
        public string BuildNumber;
        public int MarketType;
    }
}
