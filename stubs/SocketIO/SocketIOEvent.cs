// Stand-in for socket.io for Unity's SocketIOEvent (written fresh from the plug-in's documented behaviour): an event's name and its first argument.
namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name { get; set; }
		// The event's first argument (a JsonWrap whose Value is null when the event had none).
		public JsonWrap data { get; set; }

		public SocketIOEvent(string name, JsonWrap data)
		{
			this.name = name;
			this.data = data;
		}

		public override string ToString()
		{
			return string.Format("SocketIOEvent[{0}, {1}]", name, data);
		}
	}
}
