// Stand-in for Unity's AndroidJavaClass / AndroidJavaObject (written fresh from Unity's
// documented behaviour). There is no Java VM here: the few Java calls the game makes answer as
// this desktop would (the app's files folder is its persistent data folder, the package is the
// Application's identifier and version); any other call throws AndroidJavaException as a missing
// Java method does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string m_Class;
		readonly object m_Value;

		public AndroidJavaObject(string className, params object[] args) : this(className, (object)null) { }
		internal AndroidJavaObject(string className, object value) { m_Class = className; m_Value = value; }

		public T Call<T>(string methodName, params object[] args) { return (T)Answer(m_Class + "." + methodName, args); }
		public T Get<T>(string fieldName) { return (T)Answer(m_Class + "#" + fieldName, null); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Answer(m_Class + "." + methodName, args); }
		public T GetStatic<T>(string fieldName) { return (T)Answer(m_Class + "#" + fieldName, null); }
		public void Dispose() { }

		object Answer(string member, object[] args)
		{
			switch (member)
			{
				case "android.app.Activity.getFilesDir": return new AndroidJavaObject("java.io.File", Application.persistentDataPath);
				case "java.io.File.toString": return m_Value;
				case "com.unity3d.player.UnityPlayer#currentActivity": return new AndroidJavaObject("android.app.Activity", null);
				case "android.app.Activity.getApplicationContext": return new AndroidJavaObject("android.content.Context", null);
				case "android.content.Context.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager", null);
				case "android.content.Context.getPackageName": return Application.identifier;
				case "android.content.pm.PackageManager.getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo", null);
				case "android.content.pm.PackageInfo#versionName": return Application.version;
				case "android.content.pm.PackageInfo#versionCode": return VersionCode(Application.version);
				case "android.content.pm.PackageInfo#packageName": return Application.identifier;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + member);
		}

		// "1.2.3" gives 10203, as a build's version code would follow its version name.
		static int VersionCode(string version)
		{
			int code = 0;
			string[] parts = (version + ".0.0").Split('.');
			for (int i = 0; i < 3; i++) code = code * 100 + (int.TryParse(parts[i], out int v) ? v : 0);
			return code;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, (object)null) { }
	}
}
