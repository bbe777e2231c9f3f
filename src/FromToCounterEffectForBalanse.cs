/*
 * A counter that keeps a fixed goal suffix on the label after every frame's write and after
 * stopping.
 */
using UnityEngine;

class FromToCounterEffectForBalanse : FromToCounterEffect
{
  private string goal = "/150000";
  public override bool Stop()
  {
    bool ret = base.Stop();
    if (!labelTarget.text.EndsWith(goal))
      labelTarget.text += goal;
    return ret;
  }

  protected override void AddToLabel(UILabel l)
  {
    l.text += goal;
  }
}
