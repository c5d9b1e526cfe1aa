/*
 * Draws a closeness line graph for one character. SetData clears marked children, takes up to six
 * closeness values, picks a rounded top value, maps values into a fixed 840-unit-high layout, and
 * spawns lines, points and date labels from prefabs. FitSize then scales the whole view to its
 * real height while counter-scaling the children, except the background, so they keep their own
 * proportions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class cGraphView : cMonoBehaviourEx
{
	// 基準高
	const float ReferenceHeight = 840f;

	// 背景オブジェクト名
	const string BackgroundName = "Background";

	// グラフ範囲（基準高）
	const float XMin = -200f;
	const float XMax = 250f;
	const float YMin = -382f;
	const float YMax = 351f;
	const float DateY = -400f;

	/// <summary>
	/// Top of the graph is rounded up to a multiple of this.
	/// </summary>
	const int ValueUnit = 20;
	const int PointCount = 6;

	const string DateFormat = "MM/dd";

	[SerializeField]
	GameObject datePrefab = null;
	[SerializeField]
	GameObject pointPrefab = null;
	[SerializeField]
	GameObject linePrefab = null;

	[SerializeField]
	cLiteNumber referenceValue1 = null;

	[SerializeField]
	cLiteNumber referenceValue2 = null;

	protected override void Start()
	{
		base.Start();
	}

	public void SetData(int charId)
	{
		ClearGraph();

		var charData = cSystem.VIPGameMgr.GetCharacterData(charId);
		var closenesses = cSystem.VIPGameMgr.GetCloseness(charId);

		if (charData == null || closenesses == null || closenesses.Count == 0)
		{
			Log.Info("closeness not found:" + charId);
			return;
		}

		// The first six values are reversed so the first entry ends up as the rightmost point.
		var values = closenesses.Take(PointCount).Reverse().ToList();
		var topBorder = GetTopBorder(values);
		var points = CreatePoints(values, topBorder);
		SetupGraph(values, topBorder, points, charData.FrontColor);

		FitSize();
	}

	int GetTopBorder(IEnumerable<int> values)
	{
		var max = values.Max();
		// Rounds the maximum up to a multiple of 20 with a floor of 20: max 47 gives 60, max 10 or
		// 0 gives 20.
		var roundValue = ((max + ValueUnit - 1) / ValueUnit) * ValueUnit;
		return (roundValue > ValueUnit) ? roundValue : ValueUnit;
	}

	List<Vector2> CreatePoints(ICollection<int> values, int topBorder)
	{
		// With six points xStep is 90, so x runs -200, -110, -20, 70, 160, 250; fewer values fill
		// only the left part.
		var xStep = (XMax - XMin) / (PointCount - 1);
		var points = new List<Vector2>();
		values.ForEachWithIndex((n, i) =>
		{
			var x = XMin + xStep * i;
			// A value of 30 with top 60 lands halfway: -382 + 733 * 0.5 = -15.5.
			var y = YMin + (YMax - YMin) * ((float)n / (float)topBorder);
			points.Add(new Vector2(x, y));
		});
		return points;
	}

	void SetupGraph(IList<int> values, int topBorder, IList<Vector2> points, Color color)
	{
		// 基準値
		this.referenceValue1.SetIntValue(topBorder);
		// The second reference label shows half the top value, matching the graph midpoint.
		this.referenceValue2.SetIntValue(topBorder / 2);

		// 線
		for (var i = 1; i < points.Count; i++)
		{
			var line = Utils.InstantiateWithParent(this.linePrefab, this);
			var graphLine = line.GetComponent<cGraphLine>();
			graphLine.SetLine(points[i - 1], points[i]);
			graphLine.color = color;
		}

		// 日 / 点
		var date = DateTime.Now.AddDays(-(values.Count - 1));
		for (var i = 0; i < points.Count; i++)
		{
			// 点
			var point = Utils.InstantiateWithParent(this.pointPrefab, this);
			var pointRectTransform = point.transform as RectTransform;
			pointRectTransform.anchoredPosition = points[i];
			var pointImage = point.GetComponent<UnityEngine.UI.Image>();
			pointImage.color = color;

			// 日
			var dateObject = Utils.InstantiateWithParent(this.datePrefab, this);
			var dateRectTransform = dateObject.transform as RectTransform;
			dateRectTransform.anchoredPosition = new Vector2(points[i].x, DateY);
			var dateComponent = dateObject.GetComponent<cText>();
			dateComponent.SetMessage(date.ToString(DateFormat), true);

			date = date.AddDays(1.0);
		}
	}

	/// <summary>
	/// 配置したオブジェクトを消す
	/// </summary>
	void ClearGraph()
	{
		// Walks backward so child indices stay valid while marked objects are removed.
		for (var i = this.transform.childCount - 1; i >= 0; i--)
		{
			var t = this.transform.GetChild(i);
			if (t.GetComponent<cMark>() != null)
			{
				// 配置したオブジェクトはcMarkを入れてあるので
				// それを目印に削除する
				Destroy(t.gameObject);
			}
		}
	}

	/// <summary>
	/// サイズを合わせる
	/// </summary>
	void FitSize()
	{
		var rectTransform = this.transform as RectTransform;
		// A view 420 high gives scale 0.5, and non-background children get 2 to cancel it.
		var scaleValue = rectTransform.rect.height / ReferenceHeight;
		rectTransform.SetLocalScaleY(scaleValue);

		for (var i = 0; i < rectTransform.childCount; i++)
		{
			var child = rectTransform.GetChild(i) as RectTransform;
			if (child.name != BackgroundName)
			{
				child.SetLocalScaleY(1f / scaleValue);
			}
		}
	}

	struct FieldData
	{
		public DateTime date;
		public int value;
	}
}
