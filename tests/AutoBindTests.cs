/*
 * Checks the binders that put an asset from an asset bundle or from the object pool onto a Unity
 * component, and the component that frees material copies. Each test opens the Caution scene, and
 * the bundle tests also log in inside a ServerHost, before creating binders in code or through
 * their static Create methods. Results are awaited with Until or a fixed number of Frames, then
 * checked on the component, on OnLoadFinished or OnLoadError counters, and on the bundle reference
 * counts held by cSystem.AssetBundleMgr. Loaded is the shared wait for a binder's IsLoadFinished
 * flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The binders that set an asset from a bundle (cGraphicAutoBind, cGraphicAnimeAutoBind,
// cAnimatorAutoBind, cModelAutoBind, cObjectAutoBind) or from the pool (cGraphicPoolAutoBind,
// cAnimatorPoolAutoBind, cShader*PoolAutoBind) on their component; cAutoDestroyMaterials.
public class AutoBindTests : GameHost
{
	/// <summary>
	/// Passed as the bundle name to pool binders that only look in the pool; the failing image case
	/// passes "core" instead, so it has a bundle to hand over to.
	/// </summary>
	const string None = cObjectPoolManager.NONE_ASSET_BUNDLE;

	/// <summary>
	/// Gives false if IsLoadFinished is still unset when Until gives up at 3000, which is why every
	/// caller wraps it in Assert.True.
	/// </summary>
	static bool Loaded(cAutoBind bind) { return Until(() => bind.IsLoadFinished, 3000, true); }

	[Fact]
	public void GraphicBindersShowTheBundleSpriteTextureAndFrames()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Taken before any binder exists, so that after all three are destroyed an equal count
			// shows each gave back its own reference to "core".
			int refs = cSystem.AssetBundleMgr.GetReferenceCount("core");

			var image = new GameObject("icon").AddComponent<Image>();
			cGraphicAutoBind bind = cGraphicAutoBind.Create(image, "core", "icon/home_sonozaki");
			int finished = 0;
			bind.OnLoadFinished = () => finished++;
			// Until its load finishes, the image shows the shared transparency sprite.
			Assert.Same(cSystem.TransparencyImage.Sprite, image.sprite);
			Assert.True(Loaded(bind));
			Assert.Equal("home_sonozaki", image.sprite.name);
			Assert.Equal(1, finished);

			var raw = new GameObject("raw").AddComponent<RawImage>();
			Assert.True(Loaded(cGraphicAutoBind.Create(raw, "core", "icon/talk_sonozaki")));
			Assert.Equal("talk_sonozaki", raw.texture.name);
			// An asset the bundle lacks still finishes, and the placeholder stays.
			var blank = new GameObject("blank").AddComponent<Image>();
			// The bundle lacks this name: the binder still finishes and raises OnLoadFinished,
			// taking finished from 1 to 2, while the placeholder stays.
			cGraphicAutoBind missing = cGraphicAutoBind.Create(blank, "core", "icon/none");
			missing.OnLoadFinished = () => finished++;
			Assert.True(Loaded(missing));
			Assert.Same(cSystem.TransparencyImage.Sprite, blank.sprite);
			Assert.Equal(2, finished);
			// A second Create replaces the binder.
			cGraphicAutoBind again = cGraphicAutoBind.Create(image, "core", "icon/home_asakura");
			Assert.True(Loaded(again));
			Assert.Equal("home_asakura", image.sprite.name);
			// Uses Unity's overloaded equality, which is true once the first binder component has
			// been destroyed by the second Create on the same image.
			Assert.True(bind == null);
			// Each binder gives its bundle reference back when it goes.
			Object.Destroy(image.gameObject);
			Object.Destroy(raw.gameObject);
			Object.Destroy(blank.gameObject);
			Frames(1);
			Assert.Equal(refs, cSystem.AssetBundleMgr.GetReferenceCount("core"));

			// The frames of an animation, in the order named; shown once all are in.
			var anime = new GameObject("anime").AddComponent<Image>();
			cGraphicAnimeAutoBind frames = cGraphicAnimeAutoBind.Create(anime, "model", "anime/sheet", new[] { "sheet_0", "sheet_2", "sheet_1" });
			// Alpha 0 hides the image while frames load; the wait needs both the finished flag and
			// alpha back at 1.
			Assert.Equal(0f, anime.color.a);
			Assert.True(Until(() => frames.IsLoadFinished && anime.color.a == 1f, 3000, true));
			// Frames stay in the order named (0, 2, 1), not in name order.
			Assert.Equal(new[] { "sheet_0", "sheet_2", "sheet_1" }, anime.GetComponent<cTweenAnime>().SpriteData.Select(s => s.name));
			// A frame the bundle lacks is left out; the others still load and show.
			var gap = new GameObject("gap").AddComponent<Image>();
			cGraphicAnimeAutoBind holes = cGraphicAnimeAutoBind.Create(gap, "model", "anime/sheet", new[] { "sheet_0", "none", "sheet_1" });
			Assert.True(Until(() => holes.IsLoadFinished && gap.color.a == 1f, 600, true));
			Assert.Equal(new[] { "sheet_0", "sheet_1" }, gap.GetComponent<cTweenAnime>().SpriteData.Select(s => s.name));
		}
	}

	/// An animator binder as the scene data sets it up.
	static cAnimatorAutoBind Animator(string bundle, string asset, string avatar, bool pool = false)
	{
		var bind = new GameObject("chara").AddComponent<cAnimatorAutoBind>();
		bind.AssetBundleName = bundle;
		bind.AssetName = pool ? "chara" : asset;
		// A null avatar leaves the avatar bundle name null as well. With pool set, both asset
		// names become "chara" and the given names go into the pool fields.
		SceneData.Set(bind, "m_AvatarAssetBundleName", avatar == null ? null : "model");
		SceneData.Set(bind, "m_AvatarAssetName", pool ? "chara" : avatar);
		SceneData.Set(bind, "m_LoadPool", pool);
		SceneData.Set(bind, "m_PoolName", asset);
		SceneData.Set(bind, "m_AvatarPoolName", avatar);
		return bind;
	}

	[Fact]
	public void AnimatorBinderSetsTheControllerThenTheAvatar()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			int finished = 0;
			cAnimatorAutoBind direct = Animator("model", "animator/chara", "avatar/chara");
			direct.OnLoadFinished = () => finished++;
			Assert.True(Loaded(direct));
			// The two extra frames give any late second callback time to run, so finished equal to
			// 1 shows a single call.
			Frames(2);
			Assert.Equal(1, finished);
			Animator animator = direct.GetComponent<Animator>();
			Assert.Equal("chara", animator.runtimeAnimatorController.name);
			Assert.NotNull(animator.avatar);

			// From a pool prefab: both are named "chara"; each is found by its type.
			cAnimatorAutoBind pooled = Animator("model", "animator/chara_pool", "animator/chara_pool", true);
			Assert.True(Loaded(pooled));
			Assert.IsType<RuntimeAnimatorController>(pooled.GetComponent<Animator>().runtimeAnimatorController);
			Assert.IsType<Avatar>(pooled.GetComponent<Animator>().avatar);

			// Without the controller's bundle, the avatar alone; without either, finished at once.
			cAnimatorAutoBind avatarOnly = Animator("nowhere", "animator/chara", "avatar/chara");
			var avatarAtFinish = new List<bool>();
			avatarOnly.OnLoadFinished = () => avatarAtFinish.Add(avatarOnly.GetComponent<Animator>().avatar != null);
			Assert.True(Loaded(avatarOnly));
			Frames(2);
			Assert.Equal(new[] { true }, avatarAtFinish);
			Assert.Null(avatarOnly.GetComponent<Animator>().runtimeAnimatorController);
			// No avatar and no controller bundle: IsLoadFinished is set within two frames without
			// any wait on loading.
			cAnimatorAutoBind nothing = Animator("nowhere", "animator/chara", null);
			Frames(2);
			Assert.True(nothing.IsLoadFinished);
		}
	}

	[Fact]
	public void ModelAndObjectBindersLoadTheirAssetAndGiveTheBundleBack()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var model = new GameObject("model").AddComponent<cModelAutoBind>();
			model.AssetBundleName = "model";
			model.AssetName = "model/chara";
			int shown = 0;
			model.OnLoadFinished = () => shown++;
			Assert.True(Loaded(model));
			Assert.Equal(1, shown);
			// The loaded model is instantiated as the binder's first child, with
			// cAutoDestroyMaterials added to the copy.
			Transform copy = model.transform.GetChild(0);
			Assert.NotNull(copy.GetComponent<cAutoDestroyMaterials>());
			Assert.NotNull(copy.Find("body").GetComponent<MeshRenderer>());

			// The object binder: the asset, an asset the bundle lacks, a bundle the manifest lacks;
			// each finishes and tells its listener once.
			var told = new List<cObjectAutoBind>();
			// The local helper makes each binder report to told.Add, so the list records which
			// binders called back.
			cObjectAutoBind Bind(string bundle, string asset)
			{
				var b = new GameObject(asset).AddComponent<cObjectAutoBind>();
				b.AssetBundleName = bundle;
				b.AssetName = asset;
				b.Type = typeof(Avatar);
				b.OnLoadFinishedObject = told.Add;
				return b;
			}
			cObjectAutoBind found = Bind("model", "avatar/chara"), lacking = Bind("model", "avatar/none"), unlisted = Bind("nowhere", "avatar/chara");
			Assert.True(Loaded(found));
			Assert.True(Loaded(lacking));
			Assert.True(Loaded(unlisted));
			Frames(2);
			Assert.IsType<Avatar>(found.LoadData);
			Assert.Null(lacking.LoadData);
			Assert.Equal(3, told.Count);
			// Three entries that are also three distinct binders mean each one called once,
			// including the failing two.
			Assert.Equal(3, told.Distinct().Count());

			Object.Destroy(model.gameObject);
			Object.Destroy(found.gameObject);
			Object.Destroy(lacking.gameObject);
			Frames(1);
			Assert.Equal(0, cSystem.AssetBundleMgr.GetReferenceCount("model"));
		}
	}

	[Fact]
	public void PoolBindersTakeTheirAssetFromThePoolOnce()
	{
		Open<cSceneCaution>("Caution");
		var pool = cSystem.ObjPoolMgr;
		var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		sprite.name = "face";
		var controller = new RuntimeAnimatorController { name = "walk" };
		var material = new Material(Shader.Find("Particles/Additive")) { name = "spark" };
		var mesh = new Mesh { name = "quad" };
		// Registered in the pool under their names, which the pool binders below look up.
		foreach (Object o in new Object[] { sprite, controller, material, mesh }) pool.SetObjectPool(o);
		var log = new List<string>();

		// The graphic is hidden until its sprite comes, then shown with its own alpha.
		var image = new GameObject("face").AddComponent<Image>();
		cGraphicPoolAutoBind graphic = cGraphicPoolAutoBind.Create(image, None, "face");
		graphic.OnLoadFinished = () => log.Add("image");
		Assert.Equal(0f, image.color.a);
		var animator = new GameObject("walker").AddComponent<Animator>();
		cAnimatorPoolAutoBind.Create(animator, None, "walk").OnLoadFinished = () => log.Add("animator");
		var particle = new GameObject("spark").AddComponent<ParticleSystemRenderer>();
		cShaderMaterialPoolAutoBind.Create(particle, None, "spark").OnLoadFinished = () => log.Add("material");
		cShaderMeshPoolAutoBind.Create(particle, None, "quad").OnLoadFinished = () => log.Add("mesh");
		Frames(3);
		// Sorted before comparing, because the test does not fix the order in which the four
		// binders call back.
		Assert.Equal(new[] { "animator", "image", "material", "mesh" }, log.OrderBy(x => x));
		Assert.Same(sprite, image.sprite);
		Assert.Equal(1f, image.color.a);
		Assert.Same(controller, animator.runtimeAnimatorController);
		Assert.Same(material, particle.sharedMaterial);
		Assert.Same(mesh, particle.mesh);
		// The bound animator and particle binders remove themselves.
		Assert.Null(animator.GetComponent<cAnimatorPoolAutoBind>());
		Assert.Null(particle.GetComponent<cShaderMeshPoolAutoBind>());

		// A name not in the pool: the error once; the graphic one hands over to a bundle binder.
		var other = new GameObject("other").AddComponent<Image>();
		cGraphicPoolAutoBind.Create(other, "core", "icon/none").OnLoadError = () => log.Add("image-error");
		cAnimatorPoolAutoBind.Create(animator, None, "run").OnLoadError = () => log.Add("animator-error");
		Frames(3);
		// Skip(4) drops the four success entries, so exactly one error per binder must follow.
		Assert.Equal(new[] { "animator-error", "image-error" }, log.Skip(4).OrderBy(x => x));
		// On the pool error, the graphic binder hands over to a cGraphicAutoBind that holds the
		// same asset name.
		Assert.Equal("icon/none", other.GetComponent<cGraphicAutoBind>().AssetName);
		// The failing animator pool binder is left on the component.
		Assert.NotNull(animator.GetComponent<cAnimatorPoolAutoBind>());
	}

	[Fact]
	public void AutoDestroyMaterialsFreesEachRenderersOwnCopies()
	{
		var shared = new Material(Shader.Find("Standard")) { name = "skin" };
		var root = new GameObject("root");
		root.AddComponent<MeshRenderer>().sharedMaterial = shared;
		var child = new GameObject("child").AddComponent<MeshRenderer>();
		child.transform.SetParent(root.transform);
		child.sharedMaterial = shared;
		root.AddComponent<cAutoDestroyMaterials>();
		Frames(1);
		// The component added to the root reaches the child renderer too, so after one frame the
		// child holds exactly one copy of it.
		Assert.Single(child.GetComponents<cAutoDestroyMaterials>());
		// Reading Renderer.material gives the child its own instance of the shared material.
		Material own = child.material;

		Object.Destroy(root);
		Frames(1);
		// Destroying the root destroys the child's own copy while the shared material survives.
		Assert.True(own == null);
		Assert.False(shared == null);
	}
}
