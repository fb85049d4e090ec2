/*
 * Encodes string lists for the native bridge as Base64 UTF-8 fields joined by '|', and decodes
 * them back. Base64 output never contains '|', so any text, including '|' itself, survives the
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BillingUnityLibraries.helpers {
	public class StringHelper {
		private const string NullRepresentation = "__null__";
		private static readonly char[] SplitChar = {'|'};

		public static string ToStringRepresentation(params string[] stringArray) {
			var stringBuilder = new StringBuilder();
			var length = stringArray.Length;
			for (var i = 0; i < length; i++) {
				var item = stringArray[i];
				// Null is sent as the NullRepresentation marker. Decoding turns that marker back
				// into null, so a real string equal to the marker also comes back as null.
				if (item == null) {
					item = NullRepresentation;
				}

				var bytes = Encoding.UTF8.GetBytes(item);
				stringBuilder.Append(Convert.ToBase64String(bytes));
				if (i < length - 1) {
					stringBuilder.Append("|");
				}
			}

			return stringBuilder.ToString();
		}

		public static List<string> ToObjectsFromStringRepresentation(string representation) {
			var stringArray = representation.Split(SplitChar);
			var list = new List<string>();
			var length = stringArray.Length;
			for (var i = 0; i < length; i++) {
				var item = stringArray[i];
				var bytes = Convert.FromBase64String(item);
				string text = Encoding.UTF8.GetString(bytes);
				if (NullRepresentation.Equals(text)) {
					text = null;
				}

				list.Add(text);
			}

			return list;
		}

		public static ErrorCode ToErrorCodeFromString(string item) {
			// Unparsable text leaves value 0, which is UnknownError. For example, "2" gives
			// BillingNotAvailable and "7" gives UnknownError.
			int.TryParse(item, out var value);
			if (Enum.IsDefined(typeof(ErrorCode), value)) {
				return (ErrorCode)value;
			}

			return ErrorCode.UnknownError;
		}
	}
}
