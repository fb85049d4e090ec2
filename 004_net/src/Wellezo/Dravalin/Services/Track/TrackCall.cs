using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// One call to the tracking service: its kind and its arguments as a JSON object. Enums are
    /// written by name, ids by value, times in UTC.
    /// </summary>
    public class TrackCall : ITrackCall
    {
        private readonly string data;

        public TrackCall(string trackType, string data)
        {
            TrackType = trackType;
            this.data = data;
        }

        public string TrackType { get; private set; }

        public string SerializeData()
        {
            return data;
        }

        /// <summary>
        /// nameValuePairs alternate names and values; null values are left out.
        /// </summary>
        public static TrackCall Create(string trackType, params object[] nameValuePairs)
        {
            var values = new Dictionary<string, object>();
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                object value = ToWireValue(nameValuePairs[i + 1]);
                if (value != null)
                {
                    values[(string) nameValuePairs[i]] = value;
                }
            }
            return new TrackCall(trackType, JsonConvert.SerializeObject(values, new StringEnumConverter()));
        }

        private static object ToWireValue(object value)
        {
            if (value is Zid)
            {
                return ((Zid) value).Value;
            }
            if (value is Snuid)
            {
                return ((Snuid) value).Value;
            }
            if (value is Zid[])
            {
                return Array.ConvertAll((Zid[]) value, zid => zid.Value);
            }
            if (value is DateTime)
            {
                return ((DateTime) value).ToUniversalTime();
            }
            return value;
        }
    }
}
