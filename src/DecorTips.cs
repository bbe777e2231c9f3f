/*
 * Shows a decor item's title, likes caption and like count, filling the labels as soon as a model
 * is assigned.
 */
using UnityEngine;

public class DecorTips : GOTips
{
	public override GODataModel model
	{
		get
		{
			return this._model;
		}
		set
		{
			// The value must be a DecorDataModel, because Init runs at once and reads its fields.
			this._model = (value as DecorDataModel);
			this.Init();
		}
	}

	public override void Init()
	{
		base.Init();
		this.labelTitle.text = this._model.titleDecor;
		this.labelLikesTitle.text = this._model.titleLikes;
		this.labelLikesCount.text = this._model.likes.ToString();
	}

	public UILabel labelTitle;

	public UILabel labelLikesTitle;

	public UILabel labelLikesCount;

	private DecorDataModel _model;
}
