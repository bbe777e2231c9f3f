/*
 * Serializable name and uid of a profile; uid stays -1 until assigned.
 */
using UnityEngine;

namespace Service
{
	[System.Serializable]
	public class ProfileDescriptor
	{
		[SerializeField]
		public string _name;

		[SerializeField]
		public int _uid = -1;

		public ProfileDescriptor()
		{
		}

		public int uid
		{
			get
			{
				return this._uid;
			}
			set {
				this._uid = value;
			}
		}

		public string name
		{
			get
			{
				return this._name;
			}
			set {
				this._name = value;
				// Fires on every assignment, even if the name is unchanged.
				GameService.instance.gameProgress.eventDispatcher.FireEvent(ProfileDataTypes_.Profile_Name);
			}
		}
	}
}
