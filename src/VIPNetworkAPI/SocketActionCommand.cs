/*
 * Holds a string-keyed dictionary of command fields and turns it into a single call on a
 * cTalkEventController. The dictionary comes from the constructor or UnpackValue, and PackValue
 * hands back that same object. Every property reads its key afresh through the U helpers on each
 * access, so nothing is cached. Run picks the controller method from the "command" entry and reads
 * only the fields that method takes.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class SocketActionCommand : APIObject
	{
		/// <summary>
		/// Leaves dict null until UnpackValue supplies one.
		/// </summary>
		public SocketActionCommand()
		{
		}

		public SocketActionCommand(Dictionary<string, object> dict)
		{
			// Keeps the caller's dictionary by reference, so later edits to it show through the
			// properties.
			this.dict = dict;
		}

		private Dictionary<string, object> dict;

		public string GetName(){
			return "SocketActionCommand";
		}

		public Dictionary<string, object> PackValue()
		{
			// Returns the stored object itself, so UnpackValue(d) followed by PackValue yields d.
			return dict;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.dict = dict;
		}

		public string filename {
			get {
				return U.UnpackString (dict, "filename");
			}
		}

		public int faceNumber {
			get {
				return U.UnpackInt (dict, "faceNumber");
			}
		}

		public string type {
			get {
				return U.UnpackString (dict, "type");
			}
		}

		public int x {
			get {
				return U.UnpackInt (dict, "x");
			}
		}

		public int y {
			get {
				return U.UnpackInt (dict, "y");
			}
		}

		public int rotation {
			get {
				return U.UnpackInt (dict, "rotation");
			}
		}

		public float scale {
			get {
				return U.UnpackFloat (dict, "scale");
			}
		}

		public int priority {
			get {
				return U.UnpackInt (dict, "priority");
			}
		}

		public float time {
			get {
				return U.UnpackFloat (dict, "time");
			}
		}

		public string url {
			get {
				return U.UnpackString (dict, "url");
			}
		}

		public string command {
			get {
				return U.UnpackString (dict, "command");
			}
		}

		public int fromMemberId {
			get {
				return U.UnpackInt (dict, "fromMemberId");
			}
		}

		public void Run (cTalkEventController controller)
		{
			// An unknown or null command matches no case, and Run then does nothing. For
			// "moveObjectTo" it makes four separate lookups: filename, x, y and time.
			switch (command) {
				case "resetScene":
					controller.ResetScene ();
					break;
				case "showBackground":
					controller.ShowBackground (filename);
					break;
				case "removeBackground":
					controller.RemoveBackground ();
					break;
				case "showCharacter":
					controller.ShowCharacter (filename, faceNumber);
					break;
				case "setFace":
					controller.SetFace (faceNumber);
					break;
				case "removeCharacter":
					controller.RemoveCharacter ();
					break;
				case "playBgm":
					controller.PlayBgm (filename);
					break;
				case "stopBgm":
					controller.StopBgm ();
					break;
				case "playSe":
					controller.PlaySe (filename);
					break;
				case "showEffect":
					controller.ShowEffect (type);
					break;
				case "removeEffect":
					controller.RemoveEffect (type);
					break;
				case "showObject":
					// Makes six dictionary lookups, passed in the order filename, x, y, rotation,
					// scale, priority.
					controller.ShowObject (filename, x, y, rotation, scale, priority);
					break;
				case "removeObject":
					controller.RemoveObject (filename);
					break;
				case "moveObjectTo":
					controller.MoveObjectTo (filename, x, y, time);
					break;
				case "rotateObjectTo":
					controller.RotateObjectTo (filename, rotation, time);
					break;
				case "scaleObjectTo":
					controller.ScaleObjectTo (filename, scale, time);
					break;
				case "startScenario":
					controller.StartScenario (filename);
					break;
				case "showExternalImage":
					controller.ShowExternalImage (url);
					break;
			}
		}
	}
}
