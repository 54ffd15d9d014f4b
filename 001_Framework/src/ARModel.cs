using UnityEngine;

public class ARModel
{
	//数据库ID
	public int id;
	//模型下载链接
	public string fileMod;
	//封面模型图片下载链接
	public string imgGrid;
	//模型名
	public string fileModName;
	//系列名
	public string seriesName;
	//类型名
	public string styleName;
	//串模型图片下载链接
	public string imgPath;
	//是否需要显示动态模型
	public bool showModel;
	/// <summary>
	/// A new instance has empty strings rather than nulls and shows the dynamic model by default.
	/// </summary>
	public ARModel()
	{
		id = 0;
		fileMod = "";
		imgGrid = "";
		fileModName = "";
		seriesName = "";
		styleName = "";
		imgPath = "";
		showModel = true;
	}
}//public class End
