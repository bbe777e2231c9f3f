using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Materials made from another material, kept per kind and keyed by the material they were made
/// from, so objects sharing a material share the made one too.
/// </summary>
public sealed class MaterialService
{

	#region Singleton

	public static MaterialService instance
	{
		get
		{
			return Nested.__instance;
		}
	}

	private sealed class Nested
	{
		static Nested()
		{
		}

		internal static readonly MaterialService __instance = new MaterialService();
	}
	#endregion

	private Dictionary<MaterialTypes, Dictionary<Material, Material>> _materials = new Dictionary<MaterialTypes, Dictionary<Material, Material>>();

	private MaterialService()
	{
	}

	public bool TryToGetMaterial(MaterialTypes materialType, Material key, out Material material)
	{
		material = null;
		Dictionary<Material, Material> materials;
		return _materials.TryGetValue(materialType, out materials) && materials.TryGetValue(key, out material);
	}

	/// <summary>
	/// False, and nothing kept, when the key already has a material of this kind.
	/// </summary>
	public bool AddMaterial(MaterialTypes materialType, Material key, Material material)
	{
		Dictionary<Material, Material> materials;
		if (!_materials.TryGetValue(materialType, out materials))
		{
			materials = new Dictionary<Material, Material>();
			_materials.Add(materialType, materials);
		}

		if (materials.ContainsKey(key))
		{
			return false;
		}

		materials.Add(key, material);
		return true;
	}
}
