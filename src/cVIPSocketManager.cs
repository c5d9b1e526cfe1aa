/*
 * Owns one live socket.io connection and moves event handling onto Update. Socket callbacks only
 * enqueue events under a lock, and Update dequeues and runs at most one per frame. Connect builds
 * a fresh socket and hands its URL setup and handler registration to the caller's initializer
 * before connecting. A replaced or closed socket goes into oldSockets, and Update closes it and
 * destroys its GameObject once its connection has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Library.DesignPattern;

using SocketIO;


[AddComponentMenu("Scripts/VIP/VIPServerConnectManager")]
[DisallowMultipleComponent]
public class cVIPSocketManager : cSingleton<cVIPSocketManager>
{
	private class RunObject
	{
		public Action<SocketIOEvent> block;
		public SocketIOEvent evt;
	}

	/// <summary>
	/// Shared between the socket callbacks and Update, so every access goes through lock.
	/// </summary>
	Queue<RunObject> socketEvents;
	SocketIOComponent socket;
	List<SocketIOComponent> oldSockets;

	protected override void Awake()
	{
		base.Awake();
		socketEvents = new Queue<RunObject>();
		oldSockets = new List<SocketIOComponent>();
	}

	protected override void Update()
	{
		base.Update();

		RunObject runObj = null;
		lock (socketEvents) {
			if (socketEvents.Count > 0) {
				runObj = socketEvents.Dequeue();
			}
		}
		// Skips handlers whose delegate has no target, such as instance handlers bound to an
		// object that no longer exists (Target is an object: only Equals sees a destroyed one as null).
		if (runObj != null && runObj.block.Target != null && !runObj.block.Target.Equals(null)) {
			runObj.block(runObj.evt);
		}

		// Removes entries whose object is gone, closes still-connected ones, and destroys each
		// once EndOfConnect reports the connection has ended.
		oldSockets.ForReverseEachWithIndex((n, i) => {
			if (n == null) {
				oldSockets.RemoveAt(i);
				return;
			}
			if (n.IsConnected) {
				n.OffAll();
				n.Close();
			}
			if (n.EndOfConnect()) {
				Destroy(n.gameObject);
				oldSockets.RemoveAt(i);
			}
		});
	}

	public void Connect(string url, Action initializer)
	{
		// The previous socket is not closed here; Update closes and destroys it later.
		if (socket != null) {
			oldSockets.Add(socket);
			socket = null;
		}

		var go = new GameObject();
		go.SafeSetParent(this);
		socket = go.AddComponent<SocketIOComponent>();
		if (Utils.IsAvailableDebug()) {
			socket.debugMethod = Log.Info;
		}
		socket.reconnectDelay = 1000;	// ms

		socket.url = url;
		// Runs after the new socket exists and before it connects, so On calls made in here attach
		// to the new socket.
		initializer();

		socket.Connect();
	}

	/// <summary>
	/// Returns false when there is no socket; otherwise it removes the handlers, closes the socket
	/// and leaves its cleanup to Update.
	/// </summary>
	public bool CloseWithOffAll()
	{
		if (socket == null) {
			return false;
		}
		socket.OffAll();
		socket.Close();
		oldSockets.Add(socket);
		socket = null;
		return true;
	}

	public void On(string name, Action<SocketIOEvent> block)
	{
		// Registering without a socket is silently ignored, so handlers must be set up after
		// Connect has created it.
		if (socket == null) {
			return;
		}
		socket.On(name, e => {
			lock (socketEvents) {
				socketEvents.Enqueue(new RunObject() { block = block, evt = e });
			}
		});
	}

	public void Emit(string ev, JsonWrap data)
	{
		// An emit with no socket is dropped without error.
		if (socket == null) {
			return;
		}
		socket.Emit(ev, data);
	}
}
