/*
 * Serializable holder for the chosen Language, exposed through a plain property.
 */
using System;

namespace Service
{
	[Serializable]
	public class LanguageOptions
	{
		private Language _language;

		public Language language
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}
	}
}
