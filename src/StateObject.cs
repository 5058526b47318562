/*
 * Holds a socket, a 256-byte receive buffer and a StringBuilder; ResetBuffer swaps in a fresh
 * zeroed array.
 */
using LitJson;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class StateObject {

	public const int BufferSize = 256;
	
	public Socket socket;
	public byte[] buffer = new byte[BufferSize];
	public StringBuilder sb = new StringBuilder();
	
	public void ResetBuffer(){
		buffer = new byte[BufferSize];
	}
}
