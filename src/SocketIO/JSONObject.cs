/*
 * Wraps a LitJson value and tags it with one of six kinds; a string also keeps its text in str.
 * Count is the element count of an array or object and 0 for anything else, and indexing wraps the
 * child in a new wrapper.
 */
using LitJson;

namespace SocketIO {
	/// <summary>
	/// A parsed JSON value of a packet (LitJson underneath); ToString gives it back as JSON text.
	/// </summary>
	public class JSONObject {
		public enum Type {
			NULL,
			STRING,
			NUMBER,
			OBJECT,
			ARRAY,
			BOOL
		}

		public Type type;
		public string str;

		private JsonData data;

		public JSONObject(string json) : this(JsonMapper.ToObject(json)) {
		}

		private JSONObject(JsonData data) {
			this.data = data;
			if (data == null) {
				type = Type.NULL;
			} else if (data.IsString) {
				type = Type.STRING;
				str = (string) data;
			} else if (data.IsArray) {
				type = Type.ARRAY;
			} else if (data.IsObject) {
				type = Type.OBJECT;
			} else if (data.IsBoolean) {
				type = Type.BOOL;
			} else {
				// Anything that is not null, a string, an array, an object or a bool is taken as a
				// number, whether integer or floating.
				type = Type.NUMBER;
			}
		}

		public int Count {
			get {
				return (type == Type.ARRAY || type == Type.OBJECT) ? data.Count : 0;
			}
		}

		public JSONObject this[int index] {
			get {
				return new JSONObject(data[index]);
			}
		}

		public override string ToString() {
			return data == null ? "null" : data.ToJson();
		}
	}
}
