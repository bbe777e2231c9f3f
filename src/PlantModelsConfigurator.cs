/*
 * Component exposing a list of plants; the plants property creates an empty list when the field is
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlantModelsConfigurator : MonoBehaviour
{
    public List<Plant> _plants;
    public List<Plant> plants
    {
        get
        {
            if (_plants == null)
                _plants = new List<Plant>();
            return _plants;
        }
    }
}
