/*
 * Runs the object pool manager inside a booted game: each test opens Caution through GameHost,
 * takes cSystem.ObjPoolMgr, and pools assets from bundles, from Resources or from plain objects.
 * The tests then check load counts, bundle reference counts, the order of entry callbacks, and
 * cleanup. The first test starts a ServerHost and logs in so that the master icons are already
 * pooled before it counts references; the other tests need no server. Destroyed objects and
 * components are checked only after Frames advances, because Unity's Destroy takes effect later in
 * the frame loop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The object pool (cObjectPoolManager, cObjectPoolData, cObjectInfo).
public class PoolTests : GameHost
{
	/// <summary>
	/// The bundle key that entries from Resources and from plain objects are stored under.
	/// </summary>
	const string None = cObjectPoolManager.NONE_ASSET_BUNDLE;

	[Fact]
	public void LoadingPoolsTheMasterIconsAndReleaseGivesTheBundleBack()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var pool = cSystem.ObjPoolMgr;
			var bundles = cSystem.AssetBundleMgr;
			Assert.Equal("home_sonozaki", pool.GetSprite("core", "home_sonozaki").name);
			// Loading pooled the master icons, and no load is still pending when it ends.
			Assert.Equal(0, pool.LoadCount);
			// Core's reference count is taken before ReleaseAll so the test can check later that
			// one reference per pooled entry comes back.
			int refs = bundles.GetReferenceCount("core");

			var events = new List<string>();
			// Handlers in order are complete, error, timeout, awake and destroy. The awake handler
			// logs whether a created copy exists at that moment.
			Assert.True(pool.SetObjectPool("charprof", "profile/profile_sonozaki", typeof(GameObject), false,
				d => events.Add("complete"), d => events.Add("error"), d => events.Add("timeout"),
				d => events.Add("awake " + (d.CreateObj.GameObject != null)), d => events.Add("destroy")));
			// LoadCount is 1 while the bundle load is in flight and returns to 0 once it finishes.
			Assert.Equal(1, pool.LoadCount);
			Assert.True(Until(() => events.Count > 0, 3000, true));
			Assert.Equal(0, pool.LoadCount);
			Assert.Equal(1, bundles.GetReferenceCount("charprof"));
			// A loaded entry is kept: the second call loads nothing and registers no callback.
			Assert.True(pool.SetObjectPool("charprof", "profile/profile_sonozaki", typeof(GameObject), false, d => events.Add("again")));
			Frames(2);
			// Only complete fired: error and timeout never did, and the second call's handler was
			// never added.
			Assert.Equal(new[] { "complete" }, events);
			Assert.Equal(1, bundles.GetReferenceCount("charprof"));

			// One inactive copy, made once, under a holder named after the entry.
			GameObject copy = pool.GetReAttachShaderGameObject("charprof", "profile/profile_sonozaki");
			// A second request returns the same instance instead of making another copy.
			Assert.Same(copy, pool.GetReAttachShaderGameObject("charprof", "profile/profile_sonozaki"));
			Assert.False(copy.activeSelf);
			Assert.Equal("profile_sonozaki", copy.name);
			// The holder's name is the bundle name, an underscore, and the asset path.
			Assert.Equal("charprof_profile/profile_sonozaki", copy.transform.parent.name);

			// DestoryAwake still sees the copy; Destory comes after; the bundle reference goes back.
			pool.Release("charprof", "profile/profile_sonozaki");
			Assert.Equal(new[] { "complete", "awake True", "destroy" }, events);
			Assert.Equal(0, bundles.GetReferenceCount("charprof"));
			// The entry disappears at once, even though its copy lives until the next frame.
			Assert.Null(pool.GetObjectPoolData("charprof", "profile/profile_sonozaki"));
			Frames(1);
			Assert.True(copy == null);

			// All sub-assets: a sprite of the sheet by name.
			bool sheet = false;
			// Passing true loads every sub-asset of the sheet, typed as Sprite.
			pool.SetObjectPool("model", "anime/sheet", typeof(Sprite), true, d => sheet = true);
			Assert.True(Until(() => sheet, 3000, true));
			Assert.Equal("sheet_1", pool.GetSprite("model", "anime/sheet", "sheet_1").name);
			// An unknown sprite name gives null instead of throwing.
			Assert.Null(pool.GetSprite("model", "anime/sheet", "sheet_9"));

			// ReleaseAll gives back one reference per pooled entry of the bundle.
			int pooled = pool.GetComponents<cObjectPoolData>().Count(d => d.AssetBundleName == "core");
			// Loading pooled at least ten core entries, so the count below really moves.
			Assert.True(pooled >= 10);
			pool.ReleaseAll();
			// Core loses exactly one reference per pooled core entry, and model drops to zero.
			Assert.Equal(refs - pooled, bundles.GetReferenceCount("core"));
			Assert.Equal(0, bundles.GetReferenceCount("model"));
			Assert.Null(pool.GetSprite("core", "home_sonozaki"));
			Frames(1);
			Assert.Empty(pool.GetComponents<cObjectPoolData>());

			// A sheet that the bundle lacks comes back empty: loadError.
			bool missing = false;
			// Null is passed for the complete handler. Only the error handler runs, and it reads
			// IsLoadError.
			pool.SetObjectPool("model", "anime/none", typeof(Sprite), true, null, d => missing = d.IsLoadError);
			Assert.True(Until(() => missing, 3000, true));
		}
	}

	[Fact]
	public void ABundleMissingFromTheManifestFailsAtOnceAndOnlyAFailedEntryIsLoadedAgain()
	{
		Open<cSceneCaution>("Caution");
		var pool = cSystem.ObjPoolMgr;
		var failed = new List<cObjectPoolData>();
		// An unknown bundle fails synchronously: the error handler has already run when the call
		// returns, and LoadCount stays 0.
		Assert.True(pool.SetObjectPool("nowhere", "thing", null, d => failed.Add(d)));
		Assert.Single(failed);
		Assert.True(failed[0].IsLoadError);
		Assert.Equal(0, pool.LoadCount);

		// Calling again for a failed entry makes a new cObjectPoolData, and the old one is gone by
		// the next frame.
		Assert.True(pool.SetObjectPool("nowhere", "thing", null, d => failed.Add(d)));
		Assert.Equal(2, failed.Count);
		Assert.Same(failed[1], pool.GetObjectPoolData("nowhere", "thing"));
		Frames(1);
		Assert.True(failed[0] == null);

		pool.Release("nowhere", "thing");
		// A second Release finds no entry and does nothing.
		pool.Release("nowhere", "thing");
		Assert.Null(pool.GetObjectPoolData("nowhere", "thing"));
	}

	[Fact]
	public void ResourcesAndObjectsArePooledUnderNoneAssetBundle()
	{
		Open<cSceneCaution>("Caution");
		var pool = cSystem.ObjPoolMgr;
		// The game's materials: loaded from Resources, found by file name.
		CommonResource.Material.Solid.Load();
		Material solid = CommonResource.Material.Solid.Get();
		Assert.Equal("Solid", solid.name);
		Assert.Equal("Unlit/Color", solid.shader.name);
		// Get returns the same pooled instance on each call.
		Assert.Same(solid, CommonResource.Material.Solid.Get());
		Assert.True(pool.HasObject("Solid"));
		// loadAll keys a folder's assets by its path.
		pool.SetObjectPool("Material/2D", true);
		// Data holds one element per asset in the folder, which is two here.
		Assert.Equal(2, pool.GetObjectPoolData(None, "Material/2D").Data.Length);

		// Nothing to pool: loadError gets no entry.
		int errors = 0;
		// An empty path and a missing path each call the error handler with null and add 1. A
		// non-null entry would add 100.
		pool.SetObjectPool("", false, null, d => errors += d == null ? 1 : 100);
		pool.SetObjectPool("Material/none", false, null, d => errors += d == null ? 1 : 100);
		Assert.Equal(2, errors);

		// A name already pooled fires LoadComplete again for its first handlers; forthLoad replaces it.
		var log = new List<string>();
		var first = new Material(Shader.Find("UI/Default")) { name = "m" };
		var second = new Material(Shader.Find("UI/Default")) { name = "m" };
		pool.SetObjectPool(first, d => log.Add("first"), null, d => log.Add("awake"), d => log.Add("destroy"));
		// The second object with the same name is not pooled. Instead the entry's first complete
		// handler fires again, and "second" is never logged.
		pool.SetObjectPool(second, d => log.Add("second"));
		Assert.Equal(new[] { "first", "first" }, log);
		Assert.Same(first, pool.GetObjectPoolData<Material>(None, "m"));
		// With forthLoad the old entry's awake and destroy handlers run first, then the new
		// entry's complete handler.
		pool.SetObjectPool(new object[] { second }, "m", d => log.Add("third"), forthLoad: true);
		Assert.Equal(new[] { "first", "first", "awake", "destroy", "third" }, log);
		Assert.Same(second, pool.GetMaterial(None, "m"));

		pool.Release(None, "m");
		// Release removes only that name; the Resources material stays pooled.
		Assert.False(pool.HasObject("m"));
		Assert.True(pool.HasObject("Solid"));
	}

	[Fact]
	public void PoolDataEventsAreAddedSetRemovedAndCleared()
	{
		Open<cSceneCaution>("Caution");
		cSystem.ObjPoolMgr.SetObjectPool(new Material(Shader.Find("UI/Default")) { name = "m" });
		cObjectPoolData data = cSystem.ObjPoolMgr.GetObjectPoolData(None, "m");
		const cObjectPoolData.eEvntType complete = cObjectPoolData.eEvntType.LoadComplete;
		string calls = "";
		UnityAction<cObjectPoolData> a = d => calls += "a", b = d => calls += "b";

		data.Add(complete, a);
		data.Add(complete, b);
		// A null handler is accepted and skipped on Invoke.
		data.Add(complete, null);
		data.Invoke(complete);
		data.Remove(complete, a);
		data.Invoke(complete);
		data.Set(complete, a);
		data.Invoke(complete);
		data.Clear();
		data.Invoke(complete);
		// Trace: "ab" from the first Invoke, "b" after removing a, "a" after Set replaced every
		// handler with a alone, and nothing after Clear.
		Assert.Equal("ab" + "b" + "a", calls);
	}

	[Fact]
	public void ObjectInfoFindsAScriptAgainOnceTheCachedOneIsDestroyed()
	{
		var go = new GameObject("info");
		var info = new cObjectInfo();
		info.Initialize(go);
		var old = go.AddComponent<AudioSource>();
		Assert.Same(old, info.GetScript<AudioSource>());
		Object.DestroyImmediate(old);
		var fresh = go.AddComponent<AudioSource>();
		// The cached component was destroyed, so GetScript finds the new one instead of returning
		// the destroyed reference.
		Assert.Same(fresh, info.GetScript<AudioSource>());
		info.RegisterScript<AudioSource>();
		// RegisterScript adds no second AudioSource when one is already present.
		Assert.Single(go.GetComponents<AudioSource>());
	}
}
