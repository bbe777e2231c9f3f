/*
 * Turns an inline $code$ marker in a label into blank space plus a child icon sprite taken from
 * the symbols list. Awake publishes the component through the static field, and GetSpecialCode
 * gives the marker for a currency.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Service;

public class SpecialSymbols : MonoBehaviour
{
	public static SpecialSymbols instanse;

	public List<SpecialSymbol> symbols;

	private void Awake()
	{
		instanse = this;
	}

	public string GetSpecialCode(object obj)
	{
		CurrencyTypes type = (CurrencyTypes)obj;
		switch (type)
		{
			case CurrencyTypes.Crystals: { return "$crst$"; }
		}

		return string.Empty;
	}

	public void Process(UILabel label)
	{
		Match match = Regex.Match(label.text, @"\$[^\$]+\$");
		// Only the first $...$ match is handled; a label without one is left unchanged.
		if (match.Value == string.Empty)
		{
			return;
		}

		UIAtlas atlas = null;
		string iconName = string.Empty;
		if (GetIcon(match.Value, out atlas, out iconName))
		{
			// Every occurrence of the code becomes five spaces, so "Pay $crst$" becomes "Pay"
			// followed by six spaces.
			string lastText = label.text.Replace(match.Value, "     ");
			// The icon position is read while the label holds only the text before the first '$';
			// then the spaced text is restored.
			label.text = label.text.Remove(label.text.IndexOf('$'));
			Vector3 position =
			(
				label.transform.position
					+ new Vector3
				(
					label.relativeSize.x * label.transform.localScale.x / 2,
					label.relativeSize.y * label.transform.localScale.y / 2,
					0
				)
			);

			label.text = lastText;

			GameObject go = new GameObject("icon");
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.atlas = atlas;
			sprite.spriteName = iconName;
			sprite.MakePixelPerfect();
			sprite.transform.parent = label.transform;
			sprite.transform.position = position;
			sprite.pivot = UIWidget.Pivot.Top;
		}
	}

	public bool GetIcon(string code, out UIAtlas atlas, out string spriteName)
	{
		// The first symbol with an exactly equal code wins. No match gives a null atlas, an empty
		// name and false.
		SpecialSymbol symbol = symbols.Find
		(
			delegate(SpecialSymbol s)
			{
				return s.code == code;
			}
		);

		if (symbol != null)
		{
			atlas = symbol.atlas;
			spriteName = symbol.spriteName;
			return true;
		}

		atlas = null;
		spriteName = string.Empty;

		return false;
	}
}
