/*
 * Runs novel scripts on top of cADVController. Awake builds the script engine around the
 * controller, Update advances it once per frame, and PlayNovel fetches script bytes through the
 * resource loader and loads them. onLoadError is called when no bytes arrive.
 */
using System;
using UnityEngine;

/// <summary>
/// VIP 独自の ADV を扱うクラス。
/// ADV 本体の操作とスクリプトから実行を行う
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(iADVResourceLoader))]
[RequireComponent(typeof(cADVController))]
public class cADVNovelEngine : cMonoBehaviourEx
{
	private VIPNovelEngine	novelEngine;
	private	bool			loading;


	protected override void	Awake()
	{
		base.Awake();
		this.novelEngine	= new VIPNovelEngine(base.GetComponent<cADVController>());
		this.loading		= false;
	}
	protected override void	Update()
	{
		base.Update();
		this.novelEngine.Run();
	}
	public void	PlayNovel(string scriptName, Action onLoadError)
	{
		this.loading				= true;
		var loader					= this.GetComponent<iADVResourceLoader>();
		loader.LoadScript(scriptName, (bytes) =>
		{
			if (bytes != null)
			{
				this.novelEngine.Load(bytes);
			}
			else
			{
				onLoadError();
			}
			this.loading = false;
		});
	}
	public bool EndOfNovel()
	{
		// The loading flag covers the wait for script bytes, so a novel is not reported finished
		// before its script arrives.
		return		!this.loading &&
					this.novelEngine.IsEndOfProgram() &&
					!this.novelEngine.IsEngineLocked();
	}
}
