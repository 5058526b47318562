/*
 * Converts between Socket.IO text frames and Packet objects, and turns event payloads into
 * SocketIOEvent. The Decoder reads a frame left to right with a single index: the engine type
 * digit, the socket type digit for MESSAGE, an optional namespace up to a comma, an optional
 * numeric id, and then the rest as JSON. The Encoder writes the same fields in that order, and
 * Parser splits the JSON array into an event name and optional data. Ack pairs a packet id with
 * the callback to run when its reply arrives.
 */
using System;
using System.Text;
using UnityEngine;

namespace SocketIO {
	public class Ack {
		public int packetId;
		public DateTime time;
		Action<JSONObject> action;

		public Ack(int packetId, Action<JSONObject> action) {
			this.packetId = packetId;

			// Creation time in local clock time, so callers can judge how long an ack has waited.
			this.time = DateTime.Now;
			this.action = action;
		}

		public void Invoke(JSONObject ev) {
			action(ev);
		}

		public override string ToString() {
			return string.Format("[Ack: packetId={0}, time={1}, action={2}]", packetId, time, action);
		}
	}

	public class Decoder {
		public Decoder() {

		}

		public Packet Decode(WebSocketSharp.MessageEventArgs e) {
			try {
				string msg = e.Data;
				Packet packet = new Packet();
				int idx = 0;

				// Look up enginePacketType
				int rawEnginePacketType = int.Parse(msg.Substring(idx, 1));
				packet.enginePacketType = (EnginePacketType) rawEnginePacketType;

				// Look up socketPacketType if enginePacketType is MESSAGE type
				if (rawEnginePacketType == (int) EnginePacketType.MESSAGE) {
					int rawSocketPacketType = int.Parse(msg.Substring(++idx, 1));
					packet.socketPacketType = (SocketPacketType) rawSocketPacketType;
				}

				// A frame of at most two characters carries only the types.
				if (msg.Length <= 2) {
					return packet;
				}

				// Look up namespace (if any)
				if ('/' == msg[idx + 1]) {
					StringBuilder stringBuilder = new StringBuilder();
					while (++idx < msg.Length) {
						char c = msg[idx];
						if (',' == c)
							break;
						else
							stringBuilder.Append(c);
					}
					packet.nsp = stringBuilder.ToString();

				} else {
					packet.nsp = "/";
				}

				// Look up id
				char next = idx + 1 < msg.Length ? msg[idx + 1] : ' ';
				if (' ' != next && char.IsNumber(next)) {
					StringBuilder stringBuilder = new StringBuilder();
					while (++idx < msg.Length) {
						char c = msg[idx];
						if (char.IsNumber(c))
							stringBuilder.Append(c);
						else {
							// Steps back so the index rests on the last digit: in 421["x"] the id
							// is 1, and the next step lands on the bracket.
							--idx;
							break;
						}
					}
					packet.id = int.Parse(stringBuilder.ToString());
				}

				// Look up json data
				if (++idx < msg.Length - 1) {
					try {
						packet.json = new JSONObject(msg.Substring(idx));
					} catch (Exception ex) {
						Debug.LogException(ex);
					}
				}

				return packet;
			} catch (Exception ex) {
				throw new SocketIOException("Packet decoding failed: " + e.Data, ex);
			}
		}
	}

	public class Encoder {
		public Encoder() {

		}

		public string Encode(Packet packet) {
			try {
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append((int) packet.enginePacketType);

				// A non-MESSAGE packet is just the engine type digit.
				if (!packet.enginePacketType.Equals(EnginePacketType.MESSAGE)) {
					return stringBuilder.ToString();
				}

				// Look up socketPacketType if enginePacketType is MESSAGE type
				stringBuilder.Append((int) packet.socketPacketType);

				//If you're sending a BINARY_EVENT or BINARY_ACK, append these extra characters with the number of binary attachments you have.
				if (packet.socketPacketType == SocketPacketType.BINARY_EVENT || packet.socketPacketType == SocketPacketType.BINARY_ACK) {
					stringBuilder.Append(packet.attachments);
					stringBuilder.Append('-');
				}

				// The default namespace / is left out, matching the decoder's fallback.
				if (!string.IsNullOrEmpty(packet.nsp) && !packet.nsp.Equals("/")) {
					stringBuilder.Append(packet.nsp);
					stringBuilder.Append(',');
				}

				// Negative ids are omitted.
				if (packet.id > -1) {
					stringBuilder.Append(packet.id);
				}

				if (packet.json != null && !packet.json.ToString().Equals("null"))
					stringBuilder.Append(packet.json.ToString());

				return stringBuilder.ToString();
			} catch (Exception e) {
				throw new SocketIOException("Packet encoding failed: " + packet, e);
			}
		}
	}

	/// <summary>
	/// Parser which encodes message in complex json format
	/// 2[[eventName, arg0, arg1, arg2, arg3]] 
	///  </summary>
	public class Parser {
		public Parser() {

		}

		public SocketIOEvent Parse(JSONObject json) {
			// Accepts an array of one or two items, either a name alone or a name plus one data
			// value; anything else throws.
			if (json.Count < 1 || json.Count > 2)
				throw new SocketIOException("Invalid number of parameters received: " + json.Count);

			if (json[0].type != JSONObject.Type.STRING)
				throw new SocketIOException("Invalid parameter type. " + json[0].type + " received while expecting " + JSONObject.Type.STRING);

			if (json.Count == 1)
				return new SocketIOEvent(json[0].str);
			else
				return new SocketIOEvent(json[0].str, json[1]);
		}
	}
}
