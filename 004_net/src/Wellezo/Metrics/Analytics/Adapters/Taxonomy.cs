/*
 * Holds the five optional taxonomy levels that analytics calls attach and that the track adapter
 * copies into the Dravalin type.
 */
using Wellezo.Core.Util;

namespace Wellezo.Metrics.Analytics.Adapters
{
    public class Taxonomy
    {
        public enum ParamEnforcer
        {
            UseNamedParameters = 0
        }

        /// <summary>
        /// The leading ParamEnforcer parameter means a string passed first will not compile, so
        /// callers must name each level; every level defaults to null and is read-only afterwards.
        /// </summary>
        public Taxonomy(ParamEnforcer first = ParamEnforcer.UseNamedParameters,
            string kingdom = null,
            string phylum = null,
            string clazz = null,
            string family = null,
            string genus = null)
        {
            this.Kingdom = kingdom;
            this.Phylum = phylum;
            this.Class = clazz;
            this.Family = family;
            this.Genus = genus;
        }

        public string Kingdom { get; private set; }

        public string Phylum { get; private set; }

        public string Class { get; private set; }

        public string Family { get; private set; }

        public string Genus { get; private set; }
    }
}
