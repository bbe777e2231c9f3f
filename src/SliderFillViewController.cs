/*
 * Shows how full a factory box is as a vertical slider, with the box fruit's icon and color.
 * Setting factoryBox subscribes to the box's update event and lays out the slider. Each update
 * redraws only when it comes from the current box, and the fill is count over capacity.
 */
using Service;
using UnityEngine;

[AddComponentMenu("Game/Guis/Controllers/Slider Fill Controller")]
public class SliderFillViewController : MonoBehaviour
{
	public UISlider slider;
	public UISprite fillIcon;
	public Transform background;

	private UISprite _spriteFG;

	private FactoryBox _factoryBox;
	public FactoryBox factoryBox
	{
		get
		{
			return this._factoryBox;
		}

		set
		{
			this._factoryBox = value;
			this.AddHandlers(this._factoryBox);
			this.Init(this._factoryBox);
		}
	}

	public void Init(FactoryBox box)
	{
		if (this.slider.foreground != null)
		{
			this._spriteFG = this.slider.foreground.GetComponent<UISprite>();
		}

		// Each unit gets an equal share of the slider height: with height 70 and capacity 10, 4
		// units make the foreground 28 high.
		float h = this.slider.mSize.y / box.capacity;
		this.slider.numberOfSteps = box.capacity + 1;
		this.slider.foreground.localScale = new Vector3(this.slider.foreground.localScale.x, h * box.count, 1);
		this.OnUpdateData(box);
	}

	public void AddHandlers(FactoryBox box)
	{
		box.onUpdateData += this.OnUpdateData;
	}

	public void RemoveHandlers(FactoryBox box)
	{
		box.onUpdateData -= this.OnUpdateData;
	}

	public void OnUpdateData(FactoryBox box)
	{
		// Ignores updates from any box other than the current one.
		if (this._factoryBox != box)
		{
			return;
		}

		FruitSettingsManager fruitSettingsManager = GameService.instance.fruitSettingsManager;
		if (fruitSettingsManager != null)
		{
			FruitSettings settings = fruitSettingsManager.GetSettings(box.fruit);
			// Without settings for the fruit, the icon and color stay as they were and only the
			// value is updated.
			if (settings != null)
			{
				this.fillIcon.atlas = settings.factorySettings.atlas;
				this.fillIcon.spriteName = settings.factorySettings.spriteName;

				if (this._spriteFG != null)
				{
					this._spriteFG.color = settings.factorySettings.sliderColor;
				}
			}
		}

		this.slider.sliderValue = System.Convert.ToSingle(box.count) / box.capacity;
	}
}
