/*
 * Serializable record of the money scored on one level and the name of the profile that scored it.
 */
using UnityEngine;

namespace Service
{
	[System.Serializable]
	public class LevelScore
	{
		[SerializeField]
		public LevelTypes _levelUid;

		[SerializeField]
		public float _money;

		[SerializeField]
		public string _profileName;

		public LevelScore()
		{
		}

		public LevelTypes levelUid
		{
			get
			{
				return this._levelUid;
			}
		}

		public float money
		{
			get
			{
				return this._money;
			}
			set
			{
				this._money = value;
			}
		}

		public float moneyRountInt
		{
			get
			{
				// Rounds to the nearest integer but returns a float: 3.7 gives 4.
				return Mathf.RoundToInt(this._money);
			}
		}

		public string profileName
		{
			get
			{
				return this._profileName;
			}
			set
			{
				this._profileName = value;
			}
		}
	}
}
