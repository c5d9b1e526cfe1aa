/*
 * Caches system sound effects by resource name. Load instantiates a prefab carrying an AudioSource
 * under this manager and stores that source; Play looks it up and restarts it from the beginning.
 * Play needs an earlier Load of the same name, and a repeated Load is warned about and ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Library.DesignPattern;

[AddComponentMenu("Scripts/Manager/SystemSEManager")]
public sealed class cSystemSEManager : cSingleton<cSystemSEManager> {

	Dictionary<string,AudioSource> sounds = new Dictionary<string, AudioSource>();

	public void Load(string name)
	{
		if(this.sounds.ContainsKey(name)){
			Log.Warn(name+" was loaded");
			return;
		}

		GameObject source = Resources.Load<GameObject>( name );
		if(source==null){
			Log.Error(name+" not found");
			return;
		}
		if(source.GetComponent<AudioSource>()==null){
			Log.Error(name+" has not AudioSource");
			return;
		}
		GameObject object2 = Utils.InstantiateWithParent(source, this);
		object2.name = name;
		this.sounds.Add(name,object2.GetComponent<AudioSource>());
	}

	public void Play(string name)
	{
        AudioSource source;
		if(!this.sounds.TryGetValue(name, out source) || source==null){
			Log.Warn(name+" not load");
			return;
		}

		if(source.isPlaying){
			source.Stop();
		}
		source.Play();
	}
}
