/*
 * Tool with one extra setting, lampScale, which defaults to 1.
 */
using UnityEngine;
using Service;

public class Lamp : Tool {

    public float lampScale = 1;

}
