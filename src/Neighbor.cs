/*
 * Pauses and resumes a neighbour's tk2d sprite by game mode. Each frame a playing sprite is paused
 * when `GameService`'s mode is not in `allowedModes`, and a paused sprite is resumed when it is.
 * `Start` adds `GameModes.Play` so that mode always allows animation.
 */
using Service;
using System.Collections.Generic;
using UnityEngine;

public class Neighbor : MonoBehaviour
{
    public string prefix = "n1";
    public string postfix = "0";

    public tk2dAnimatedSprite sprite;

    public List<GameModes> allowedModes = new List<GameModes>();

    [HideInInspector]
    [SerializeField]
    private string _currentAnimationName;
    public string currentAnimationName
    {
        get { return _currentAnimationName; }
        set { _currentAnimationName = value; }
    }

    public Neighbor()
    {}

    private Effect _effect;
    public Effect effect
    { 
        get { return _effect; }
        set { _effect = value; }
    }

    public SexTypes sex;

     private void Start()
     {
        if (!allowedModes.Contains(GameModes.Play))
        {
            allowedModes.Add(GameModes.Play);
        }
     }

     private void Update()
     {
         if (sprite.isPlaying() == true && sprite.paused == false)
         {
             if (!allowedModes.Contains(GameService.instance.mode))
             {
                 sprite.Pause();
             }
         }

         // Runs right after the pause check, so a sprite paused above is tested again in the same
         // frame but stays paused because the mode is still disallowed.
         if (sprite.paused == true)
         {
             if (allowedModes.Contains(GameService.instance.mode))
             {
                 sprite.Resume();
             }
         }
     }
}
