/*
 * Immutable five-level classification, kingdom through genus, passed with track calls. It has
 * value equality, a matching hash, and a text form that lists only the levels that are set.
 */
using System.Text;
using System.Linq;

namespace Wellezo.Dravalin.Services.Track
{
	public class Taxonomy
	{
		/// <summary>
		/// Every level is optional; unset levels stay null, and ToString and GetHashCode skip them.
		/// </summary>
		public Taxonomy(string kingdom=null,string phylum=null,string clazz=null,string family=null,string genus=null)
		{
			Kingdom = kingdom;
			Phylum = phylum;
			Class = clazz;
			Family = family;
			Genus = genus;
		}

		public string Kingdom { get; private set; }
		public string Phylum { get; private set; }
		public string Class { get; private set; }
		public string Family { get; private set; }
		public string Genus { get; private set; }

		public override string ToString ()
		{
			StringBuilder output = new StringBuilder ();

			if (Kingdom != null) {
				output.Append ("Kingdom = ")
				   .Append (Kingdom);
			}
			
			if (Phylum != null) {
				// A separator is added only after some earlier level was written, e.g.
				// Taxonomy("k", null, "c") prints "Kingdom = k, Class = c"; when every level is
				// null the result is an empty string.
				output.Append(output.Length == 0?string.Empty:", ")
				   .Append ("Phylum = ")
				   .Append (Phylum);
			}

			if (Class != null) {
				output.Append (output.Length == 0 ? string.Empty : ", ")
				   .Append ("Class = ")
				   .Append (Class);
			}

			if (Family != null) {
				output.Append (output.Length == 0 ? string.Empty : ", ")
				   .Append ("Family = ")
				   .Append (Family);
			}

			if (Genus != null) {
				output.Append (output.Length == 0 ? string.Empty : ", ")
				   .Append ("Genus = ")
				   .Append (Genus);
			}

			return output.ToString ();
		}

		public override bool Equals(object obj){
			if (obj == null || !(obj is Taxonomy)) {
				return false;
			}

			Taxonomy other = obj as Taxonomy;

			// Ordinal string equality per level, so a null level matches only another null level.
			return Kingdom == other.Kingdom && Phylum == other.Phylum &&
			                          Class == other.Class && Family == other.Family && Genus == other.Genus;
		}

		public override int GetHashCode ()
		{
			// Each set level's hash is rotated by the same 2 bits and XORed in. The result does
			// not depend on which level holds a value, and two equal values cancel out. Equal
			// taxonomies still get equal hashes.
			int output = 0;
			if (Kingdom != null) {
				output = output ^ RotateBits (Kingdom.GetHashCode (), 2);
			}

			if (Phylum != null) {
				output = output ^ RotateBits (Phylum.GetHashCode (), 2);
			}

			if (Class != null) {
				output = output ^ RotateBits (Class.GetHashCode (), 2);
			}

			if (Family != null) {
				output = output ^ RotateBits (Family.GetHashCode (), 2);
			}

			if (Genus != null) {
				output = output ^ RotateBits (Genus.GetHashCode (), 2);
			}

			return output;
		}

		private int RotateBits(int val, int count){
			return (val << count) | (val >> (32 - count)) & ((1 << count) - 1);
		}
	}
}
