using System;
using System.Text;

namespace Wellezo.Core.JsonUtil
{
	/// <summary>
	/// JSON output interface.
	/// </summary>
	public interface IJsonWriter
	{
		/// <summary>
		/// Write null.
		/// </summary>
		void WriteNull();

		/// <summary>
		/// Write bool.
		/// </summary>
		// <param name="b"> The bool to write.</param>
		void Write(bool b);

		/// <summary>
		/// Write int.
		/// </summary>
		// <param name="i"> The int to write.</param>
		void Write(int i);

		/// <summary>
		/// Write long.
		/// </summary>
		// <param name="l"> The long to write.</param>
		void Write(long l);

		/// <summary>
		/// Write float.
		/// </summary>
		// <param name="f"> The float to write.</param>
		void Write(float f);

		/// <summary>
		/// Write double.
		/// </summary>
		// <param name="d"> The double to write.</param>
		void Write(double d);

		/// <summary>
		/// Write string. Directly write to output, ignoring escaping.
		/// </summary>
		// <param name="arg">The string to write.</param>
		void Write(string str);

		/// <summary>
		/// Write serialized JSON string.
		/// </summary>
		// <param name="str"> The serialized JSON string to write.</param>
		void WriteSerialized(string str);

		/// <summary>
		/// Write serialized JSON string using StringBuilder object
		/// This will avoid uncessary memory allocations that StringBuilder.ToString() call would create with WriteSerialized(string).
		/// This is necessary as we are overriding Memory WriteSerialized(string) causes GC.Collect due to new heap allocations while calling `StringBuilder.ToString()` while getting string JSON from StringBuilder
		/// </summary>
		// <param name="str"> The serialized JSON string to write.</param>
		void WriteSerialized(StringBuilder sb, bool validate = true);

		/// <summary>
		/// Insert key and null into current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		void PutNull(string key);

		/// <summary>
		/// Insert key and bool into the current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="b"> The bool.</param>
		void Put(string key, bool b);

		/// <summary>
		/// Insert key and int into the current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="i"> The int.</param>
		void Put(string key, int i);

		/// <summary>
		/// Insert key and long into the current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="l"> The long.</param>
		void Put(string key, long l);

		/// <summary>
		/// Insert key and float into the current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="f"> The float.</param>
		void Put(string key, float f);

		/// <summary>
		/// Insert key and double into the current JSON object.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="d"> The double.</param>
		void Put(string key, double d);

		/// <summary>
		/// Insert key and string into the current JSON object.
		/// Note: JSON escape function will be used to convert
		/// special characters in the string.
		/// </summary>
		// <param name="key"> The key.</param>
		// <param name="str"> The string.</param>
		void Put(string key, string str);

		/// <summary>
		/// Insert key and serialized JSON string into the current JSON object.
		/// Note: JSON escape function will NOT be used to convert
		/// special characters in the serialized JSON string.
		/// </summary>
		/// <param name="key"> The key.</param>
		/// <param name="str"> The string.</param>
		void PutSerialized(string key, string str);

		/// <summary>
		/// Begin executing a JSON array.
		/// </summary>
		/// <param name="length"> The total number of elements in the array. (Optional, default ""unknown"") </param>
		void ArrayBegin(int length = 0);

		/// <summary>
		/// End executing a JSON array.
		/// </summary>
		void ArrayEnd();

		/// <summary>
		/// Begin executing a JSON object.
		/// </summary>
		/// <param name="length"> The total number of elements in the array. (Optional, default ""unknown"") </param>
		void ObjectBegin(int length = 0);

		/// <summary>
		/// End executing a JSON object.
		/// </summary>
		void ObjectEnd();

		/// <summary>
		/// Insert key into current/next JSON object.
		/// Note: JSON escape function will be used to convert
		/// special characters in the string.
		/// </summary>
		/// <param name="str"> The string.</param>
		void ObjectKey(string str);
	}
}
