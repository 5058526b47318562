/*
 * SocketIOComponent catches this from decoding and parsing, then logs and drops the frame.
 */
using System;

namespace SocketIO {
	public class SocketIOException : Exception {
		public SocketIOException(string message) : base(message) {
		}

		public SocketIOException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
