/*
 * Services expose saving and loading of their state, and each call returns a bool.
 */
using UnityEngine;

using Service;

namespace Service
{
	public interface IService 
	{
        bool SaveState();
        bool LoadState();
    }
}
