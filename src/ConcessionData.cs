using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The saved state of one building: its level (0 until first placed), its construction timer and
/// when it was last collected from. uniqueId is that of its Decoration in the layout.
/// </summary>
public class ConcessionData
{
	public ConcessionScript sceneObject;
	public ViewableItem data;
	public bool underConstruction;
	public DateTime lastCollectTime;
	public DateTimeWrapper constructionFinishTime;
	public int level;
	public string toolId;
	public string uniqueId;

	/// <summary>
	/// A new record (level 0) for the building, added to the saved list.
	/// </summary>
	public static ConcessionData newConcessionData(string uniqueId, string toolId, ConcessionScript sceneObject)
	{
		ConcessionData c = new ConcessionData();
		c.uniqueId = uniqueId;
		c.toolId = toolId;
		c.sceneObject = sceneObject;
		c.data = GenericEditor.GetItem(toolId);
		c.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow);
		MainControlScript.Instance.concessionDatas.Add(c);
		return c;
	}

	/// <summary>uniqueId|toolId|level|underConstruction|lastCollectTime ticks|constructionFinishTime ticks</summary>
	public string Serialize()
	{
		return string.Join("|", uniqueId, toolId, level, underConstruction, lastCollectTime.Ticks, ((DateTime)constructionFinishTime).Ticks);
	}

	public static ConcessionData Deserialize(string s)
	{
		string[] f = s.Split('|');
		ConcessionData c = new ConcessionData();
		c.uniqueId = f[0];
		c.toolId = f[1];
		c.data = GenericEditor.GetItem(f[1]);
		c.level = f[2].Int();
		c.underConstruction = bool.Parse(f[3]);
		c.lastCollectTime = new DateTime(long.Parse(f[4]));
		c.constructionFinishTime = new DateTimeWrapper(new DateTime(long.Parse(f[5])));
		return c;
	}
}
